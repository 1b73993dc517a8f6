/*
 * A tappable caption that acts as one tab. IsSelected swaps its background and text colour
 * resources, and a tap raises Tapped with the tab as sender, which LANDAVIKTabButtons uses to find
 * the tab's index.
 */
using System;
using Xamarin.Forms;

namespace landavik.Common.Controls
{
    /// <summary>
    /// One tab of a LANDAVIKTabButtons row: a caption, filled with the primary colour while
    /// selected. A tap raises Tapped.
    /// </summary>
    public class LANDAVIKTabButton : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(LANDAVIKTabButton), string.Empty,
                propertyChanged: (b, o, n) => ((LANDAVIKTabButton)b).cText.Text = n as string);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public event EventHandler Tapped;

        private readonly Label cText;
        private bool _isSelected;

        /// <summary>
        /// A plain property, not bindable; every set reapplies the colours, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                ApplySelection();
            }
        }

        public LANDAVIKTabButton()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            Padding = new Thickness(5, 8);
            cText = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            Content = cText;
            // Must come after cText is created, since ApplySelection sets its colour; it gives a
            // new tab the unselected "ControlBackground"/"LightText" look.
            ApplySelection();

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => Tapped?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);
        }

        private void ApplySelection()
        {
            SetDynamicResource(BackgroundColorProperty, _isSelected ? "Primary" : "ControlBackground");
            cText.SetDynamicResource(Label.TextColorProperty, _isSelected ? "PageBackground" : "LightText");
        }
    }
}
