/*
 * Builds a captioned input: a caption label over a LANDAVIKFrame whose horizontal row holds a
 * colour box, a LANDAVIKEntryBase and a LANDAVIKImage icon. Most bindable properties forward their
 * new value to one of these inner views from a change callback, so a default that is never changed
 * stays as the constructor left it. Text is bound two-way to the entry. TapCommand switches the
 * field from typing to choosing: the entry stops taking touches and a tap on the frame runs the
 * command, while a tap on the icon runs SearchCommand or falls back to TapCommand.
 */
using System.Windows.Input;
using landavik.Common.Controls.Base;
using Xamarin.Forms;

namespace landavik.Common.Controls
{
    /// <summary>
    /// A captioned text field: the caption (Label) above a bordered frame that holds an optional
    /// colour indicator, the entry and an optional icon.
    /// With TapCommand set, the field is not typed into: a tap runs TapCommand with
    /// CommandParameter. The icon (Image, or "More" when only SearchCommand is set) runs
    /// SearchCommand, or TapCommand when there is none.
    /// </summary>
    public class LANDAVIKTextEdit : ContentView
    {
        public enum eBorderStyle
        {
            Rounded,
            Underline
        }

        /// <summary>
        /// Bound two-way to the inner entry in the constructor, so typed text lands here and flows
        /// on to outer bindings.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(LANDAVIKTextEdit), string.Empty, BindingMode.TwoWay);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(LANDAVIKTextEdit), string.Empty,
                propertyChanged: (b, o, n) => ((LANDAVIKTextEdit)b).UpdateLabel());

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(LANDAVIKTextEdit), string.Empty,
                propertyChanged: (b, o, n) => ((LANDAVIKTextEdit)b).cEntry.Placeholder = n as string);

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        /// <summary>
        /// Setting it makes the entry input-transparent; clearing it back to null makes the entry
        /// typeable again.
        /// </summary>
        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(LANDAVIKTextEdit), null,
                propertyChanged: (b, o, n) => ((LANDAVIKTextEdit)b).UpdateEntryInput());

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        /// <summary>
        /// Changing it can change the icon: with no Image set, a non-null SearchCommand shows the
        /// "More" icon and null hides it.
        /// </summary>
        public static readonly BindableProperty SearchCommandProperty =
            BindableProperty.Create(nameof(SearchCommand), typeof(ICommand), typeof(LANDAVIKTextEdit), null,
                propertyChanged: (b, o, n) => ((LANDAVIKTextEdit)b).UpdateIcon());

        public ICommand SearchCommand
        {
            get => (ICommand)GetValue(SearchCommandProperty);
            set => SetValue(SearchCommandProperty, value);
        }

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(LANDAVIKTextEdit), null);

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// The icon's name (see LANDAVIKImage), e.g. "Cancel" or "ComboBox".
        /// </summary>
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(string), typeof(LANDAVIKTextEdit), string.Empty,
                propertyChanged: (b, o, n) => ((LANDAVIKTextEdit)b).UpdateIcon());

        public string Image
        {
            get => (string)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public static readonly BindableProperty IsPasswordProperty =
            BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(LANDAVIKTextEdit), false,
                propertyChanged: (b, o, n) => ((LANDAVIKTextEdit)b).cEntry.IsPassword = (bool)n);

        public bool IsPassword
        {
            get => (bool)GetValue(IsPasswordProperty);
            set => SetValue(IsPasswordProperty, value);
        }

        public static readonly BindableProperty IsReadOnlyProperty =
            BindableProperty.Create(nameof(IsReadOnly), typeof(bool), typeof(LANDAVIKTextEdit), false,
                propertyChanged: (b, o, n) => ((LANDAVIKTextEdit)b).cEntry.IsReadOnly = (bool)n);

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public static readonly BindableProperty KeyboardProperty =
            BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(LANDAVIKTextEdit), Keyboard.Default,
                propertyChanged: (b, o, n) => ((LANDAVIKTextEdit)b).cEntry.Keyboard = (Keyboard)n);

        public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        /// <summary>
        /// Rounded maps to the frame's Full style and Underline to Underline; the Rounded default
        /// needs no call because the frame starts as Full.
        /// </summary>
        public static readonly BindableProperty BorderStyleProperty =
            BindableProperty.Create(nameof(BorderStyle), typeof(eBorderStyle), typeof(LANDAVIKTextEdit), eBorderStyle.Rounded,
                propertyChanged: (b, o, n) => ((LANDAVIKTextEdit)b).cFrame.BorderStyle =
                    (eBorderStyle)n == eBorderStyle.Underline ? LANDAVIKFrame.eBorderStyle.Underline : LANDAVIKFrame.eBorderStyle.Full);

        public eBorderStyle BorderStyle
        {
            get => (eBorderStyle)GetValue(BorderStyleProperty);
            set => SetValue(BorderStyleProperty, value);
        }

        /// <summary>
        /// The key of the border's Color resource, e.g. "BorderPrimary" or "Error".
        /// </summary>
        public static readonly BindableProperty BorderColorResProperty =
            BindableProperty.Create(nameof(BorderColorRes), typeof(string), typeof(LANDAVIKTextEdit), string.Empty,
                propertyChanged: (b, o, n) => ((LANDAVIKTextEdit)b).cFrame.LANDAVIKBorderColor = n as string);

        /// <summary>
        /// Forwarded to the frame's LANDAVIKBorderColor on change; the empty default leaves the
        /// frame on its "BorderPrimary" colour.
        /// </summary>
        public string BorderColorRes
        {
            get => (string)GetValue(BorderColorResProperty);
            set => SetValue(BorderColorResProperty, value);
        }

        /// <summary>
        /// On change the colour is written straight onto the row, taking the place of the
        /// "ControlBackground" value set in the constructor; while it is never set, the resource
        /// colour stays.
        /// </summary>
        public static readonly BindableProperty BackgroundEditColorProperty =
            BindableProperty.Create(nameof(BackgroundEditColor), typeof(Color), typeof(LANDAVIKTextEdit), Color.Default,
                propertyChanged: (b, o, n) => ((LANDAVIKTextEdit)b).cLayout.BackgroundColor = (Color)n);

        public Color BackgroundEditColor
        {
            get => (Color)GetValue(BackgroundEditColorProperty);
            set => SetValue(BackgroundEditColorProperty, value);
        }

        /// <summary>
        /// A colour shown as a small box before the text; Color.Default hides it.
        /// </summary>
        public static readonly BindableProperty ColorIndicatorProperty =
            BindableProperty.Create(nameof(ColorIndicator), typeof(Color), typeof(LANDAVIKTextEdit), Color.Default,
                propertyChanged: (b, o, n) => ((LANDAVIKTextEdit)b).UpdateIndicator());

        /// <summary>
        /// Any colour other than Color.Default shows the box, so Color.Transparent still reserves
        /// its 20-unit square and left margin.
        /// </summary>
        public Color ColorIndicator
        {
            get => (Color)GetValue(ColorIndicatorProperty);
            set => SetValue(ColorIndicatorProperty, value);
        }

        /// <summary>
        /// Setting it writes a fixed colour onto the entry over the "TextColor" resource applied in
        /// the constructor.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(LANDAVIKTextEdit), Color.Default,
                propertyChanged: (b, o, n) => ((LANDAVIKTextEdit)b).cEntry.TextColor = (Color)n);

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        /// <summary>
        /// The native resource id name given to the entry (LANDAVIKEntryBase.ResourceName).
        /// </summary>
        public static readonly BindableProperty EntryResourceNameProperty =
            BindableProperty.Create(nameof(EntryResourceName), typeof(string), typeof(LANDAVIKTextEdit), string.Empty,
                propertyChanged: (b, o, n) => ((LANDAVIKTextEdit)b).cEntry.ResourceName = n as string);

        public string EntryResourceName
        {
            get => (string)GetValue(EntryResourceNameProperty);
            set => SetValue(EntryResourceNameProperty, value);
        }

        /// <summary>
        /// The inner views that the change callbacks write into; each is created once in the
        /// constructor and kept for the control's life.
        /// </summary>
        private readonly Label cLabel;
        private readonly LANDAVIKFrame cFrame;
        private readonly StackLayout cLayout;
        private readonly BoxView cIndicator;
        private readonly LANDAVIKEntryBase cEntry;
        private readonly LANDAVIKImage cIcon;

        public LANDAVIKTextEdit()
        {
            cLabel = new Label { IsVisible = false };
            cLabel.SetDynamicResource(StyleProperty, "LANDAVIKLabel");

            // The box starts hidden and only UpdateIndicator shows it; at 20 by 20 with a 10-unit
            // left margin, it sits before the entry in the row.
            cIndicator = new BoxView { IsVisible = false, WidthRequest = 20, HeightRequest = 20, CornerRadius = 3, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(10, 0, 0, 0) };

            cEntry = new LANDAVIKEntryBase { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center };
            cEntry.SetDynamicResource(Entry.TextColorProperty, "TextColor");
            // Source is this control, so the entry follows Text whatever the control's
            // BindingContext is.
            cEntry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));

            // Hidden until UpdateIcon picks a name; FontSize 20 sizes the glyph inside a 30-wide
            // slot. Its Clicked event, not a recogniser here, routes taps to OnIconTapped.
            cIcon = new LANDAVIKImage { IsVisible = false, WidthRequest = 30, FontSize = 20, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(0, 0, 5, 0) };
            cIcon.Clicked += (s, e) => OnIconTapped();

            cLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                Padding = 0,
                Margin = 0,
                Children = { cIndicator, cEntry, cIcon }
            };
            cLayout.SetDynamicResource(BackgroundColorProperty, "ControlBackground");

            cFrame = new LANDAVIKFrame { Content = cLayout };
            // The recogniser sits on the frame rather than the entry, so that taps anywhere in the
            // bordered area reach OnTapped while the entry is input-transparent.
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => OnTapped();
            cFrame.GestureRecognizers.Add(tap);

            Content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children = { cLabel, cFrame }
            };
        }

        private void UpdateLabel()
        {
            cLabel.Text = Label;
            cLabel.IsVisible = !string.IsNullOrWhiteSpace(Label);
        }

        /// <summary>
        /// Runs only when TapCommand changes; with the null default the entry takes input like any
        /// entry.
        /// </summary>
        private void UpdateEntryInput()
        {
            // A field with a tap command is chosen, not typed: taps go to the frame.
            cEntry.InputTransparent = TapCommand != null;
        }

        /// <summary>
        /// Image wins over SearchCommand: Image "Cancel" shows "Cancel" whatever the command; an
        /// empty Image with SearchCommand set shows "More"; both empty hides the icon. Visibility
        /// follows the name, not the glyph, so a name missing from LANDAVIKImage.Glyphs leaves a
        /// visible, blank, tappable slot.
        /// </summary>
        private void UpdateIcon()
        {
            cIcon.ImageName = !string.IsNullOrEmpty(Image) ? Image : (SearchCommand != null ? "More" : string.Empty);
            cIcon.IsVisible = !string.IsNullOrEmpty(cIcon.ImageName);
        }

        /// <summary>
        /// Compared with Color.Default, the property's default, so the box hides again when the
        /// colour is reset.
        /// </summary>
        private void UpdateIndicator()
        {
            cIndicator.Color = ColorIndicator;
            cIndicator.IsVisible = ColorIndicator != Color.Default;
        }

        /// <summary>
        /// Checks this control's IsEnabled and the command's CanExecute with CommandParameter;
        /// without TapCommand, a frame tap does nothing.
        /// </summary>
        private void OnTapped()
        {
            if (IsEnabled && TapCommand != null && TapCommand.CanExecute(CommandParameter))
                TapCommand.Execute(CommandParameter);
        }

        /// <summary>
        /// SearchCommand takes precedence; with only TapCommand set, the icon does the same as a
        /// frame tap. Both get the same CommandParameter.
        /// </summary>
        private void OnIconTapped()
        {
            var command = SearchCommand ?? TapCommand;
            if (IsEnabled && command != null && command.CanExecute(CommandParameter))
                command.Execute(CommandParameter);
        }
    }
}
