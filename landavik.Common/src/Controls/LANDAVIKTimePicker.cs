/*
 * Builds a captioned time field: a caption label over a LANDAVIKFrame holding a
 * LANDAVIKTimePickerBase, whose time is bound two-way to Time, so picks flow out and outside
 * changes flow in. The caption shows only when Label has visible text.
 */
using System;
using landavik.Common.Controls.Base;
using Xamarin.Forms;

namespace landavik.Common.Controls
{
    /// <summary>
    /// A captioned time field: the caption (Label) above a bordered time picker.
    /// </summary>
    public class LANDAVIKTimePicker : ContentView
    {
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(LANDAVIKTimePicker), string.Empty,
                propertyChanged: (b, o, n) => ((LANDAVIKTimePicker)b).UpdateLabel());

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// The TimeSpan.Zero default means 00:00 until a time is set or bound.
        /// </summary>
        public static readonly BindableProperty TimeProperty =
            BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(LANDAVIKTimePicker), TimeSpan.Zero, BindingMode.TwoWay);

        public TimeSpan Time
        {
            get => (TimeSpan)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }

        private readonly Label cLabel;

        public LANDAVIKTimePicker()
        {
            cLabel = new Label { IsVisible = false };
            cLabel.SetDynamicResource(StyleProperty, "LANDAVIKLabel");

            var picker = new LANDAVIKTimePickerBase { HorizontalOptions = LayoutOptions.FillAndExpand };
            picker.SetDynamicResource(TimePicker.TextColorProperty, "TextColor");
            picker.SetDynamicResource(BackgroundColorProperty, "ControlBackground");
            // Source is this control, so the picker follows Time whatever its BindingContext is.
            picker.SetBinding(TimePicker.TimeProperty, new Binding(nameof(Time), BindingMode.TwoWay, source: this));

            Content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children = { cLabel, new LANDAVIKFrame { Content = picker } }
            };
        }

        /// <summary>
        /// Called only on Label changes; with the empty default the caption keeps its hidden state,
        /// and whitespace-only text hides it too.
        /// </summary>
        private void UpdateLabel()
        {
            cLabel.Text = Label;
            cLabel.IsVisible = !string.IsNullOrWhiteSpace(Label);
        }
    }
}
