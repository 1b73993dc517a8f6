/*
 * Builds a captioned date field: a caption label stacked over a LANDAVIKFrame that wraps a
 * LANDAVIKDatePickerBase. The inner picker is bound two-way to Date, so a pick flows into Date and
 * on to anything bound to it, and a Date set from outside moves the picker. The caption shows only
 * once Label holds visible text.
 */
using System;
using landavik.Common.Controls.Base;
using Xamarin.Forms;

namespace landavik.Common.Controls
{
    /// <summary>
    /// A captioned date field: the caption (Label) above a bordered date picker.
    /// </summary>
    public class LANDAVIKDatePicker : ContentView
    {
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(LANDAVIKDatePicker), string.Empty,
                propertyChanged: (b, o, n) => ((LANDAVIKDatePicker)b).UpdateLabel());

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// DateTime.Today is read once, when the type's static fields are set up, so the default is
        /// the day the type was first used, not the day each control is created.
        /// </summary>
        public static readonly BindableProperty DateProperty =
            BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(LANDAVIKDatePicker), DateTime.Today, BindingMode.TwoWay);

        public DateTime Date
        {
            get => (DateTime)GetValue(DateProperty);
            set => SetValue(DateProperty, value);
        }

        private readonly Label cLabel;

        public LANDAVIKDatePicker()
        {
            cLabel = new Label { IsVisible = false };
            cLabel.SetDynamicResource(StyleProperty, "LANDAVIKLabel");

            var picker = new LANDAVIKDatePickerBase { HorizontalOptions = LayoutOptions.FillAndExpand };
            picker.SetDynamicResource(DatePicker.TextColorProperty, "TextColor");
            picker.SetDynamicResource(BackgroundColorProperty, "ControlBackground");
            // Source is this control, so the picker follows Date whatever the control's
            // BindingContext is.
            picker.SetBinding(DatePicker.DateProperty, new Binding(nameof(Date), BindingMode.TwoWay, source: this));

            Content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children = { cLabel, new LANDAVIKFrame { Content = picker } }
            };
        }

        /// <summary>
        /// Runs only when Label changes, so with the empty default the caption keeps the hidden
        /// state set in the constructor; whitespace-only text hides it too.
        /// </summary>
        private void UpdateLabel()
        {
            cLabel.Text = Label;
            cLabel.IsVisible = !string.IsNullOrWhiteSpace(Label);
        }
    }
}
