/*
 * Renders a text button as a Frame: a centred Label shows Text, and ApplyState maps State to three
 * dynamic-resource keys for background, border and text colour. Text, FontSize, State and
 * BackgroundEditColorRes push their changes through propertyChanged callbacks. TapCommand and
 * CommandParameter have no callbacks and are read only when a tap happens. A tap while the button
 * is disabled does nothing; otherwise Clicked is raised before the command runs.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace landavik.Common.Controls
{
    /// <summary>
    /// A text button drawn as a rounded frame. Its look follows State; a tap raises Clicked and
    /// runs TapCommand with CommandParameter.
    /// </summary>
    public class LANDAVIKButton : Frame
    {
        /// <summary>
        /// Active/On: filled with the primary colour; NotActive/Off: plain control background;
        /// Link: text only in the link colour; Secondary: outlined in the primary colour.
        /// </summary>
        public enum eState
        {
            Active,
            NotActive,
            On,
            Off,
            Link,
            Secondary
        }

        /// <summary>
        /// The callback runs only when the value changes. Because the default is string.Empty, the
        /// label keeps its own default text until Text is set.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(LANDAVIKButton), string.Empty,
                propertyChanged: (b, o, n) => ((LANDAVIKButton)b).cText.Text = n as string);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(LANDAVIKButton), null);

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(LANDAVIKButton), null);

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Each change re-runs ApplyState, which resets all three colour keys, not just the one
        /// that differs.
        /// </summary>
        public static readonly BindableProperty StateProperty =
            BindableProperty.Create(nameof(State), typeof(eState), typeof(LANDAVIKButton), eState.Active,
                propertyChanged: (b, o, n) => ((LANDAVIKButton)b).ApplyState());

        public eState State
        {
            get => (eState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        /// <summary>
        /// With a default of -1.0, the callback does not run until FontSize is set, so the label
        /// keeps its own size until then.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(LANDAVIKButton), -1.0,
                propertyChanged: (b, o, n) => ((LANDAVIKButton)b).cText.FontSize = (double)n);

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        /// <summary>
        /// The key of a Color resource that replaces the background the state gives.
        /// </summary>
        public static readonly BindableProperty BackgroundEditColorResProperty =
            BindableProperty.Create(nameof(BackgroundEditColorRes), typeof(string), typeof(LANDAVIKButton), string.Empty,
                propertyChanged: (b, o, n) => ((LANDAVIKButton)b).ApplyState());

        public string BackgroundEditColorRes
        {
            get => (string)GetValue(BackgroundEditColorResProperty);
            set => SetValue(BackgroundEditColorResProperty, value);
        }

        public event EventHandler Clicked;

        /// <summary>
        /// The single child label; the Text and FontSize callbacks write to it directly.
        /// </summary>
        private readonly Label cText;

        public LANDAVIKButton()
        {
            HasShadow = false;
            CornerRadius = 7;
            Padding = new Thickness(10, 5);
            cText = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Content = cText;
            // Needed because propertyChanged does not fire for the default Active state, so
            // without this call the frame would get no colour keys until State changed.
            ApplyState();

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => OnTapped();
            GestureRecognizers.Add(tap);
        }

        private void ApplyState()
        {
            string back, text, border;
            // Active, On and any value outside the enum fall to the default branch: primary fill,
            // page-background text, primary border.
            switch (State)
            {
                case eState.NotActive:
                case eState.Off:
                    back = "ControlBackground"; text = "LightText"; border = "BorderPrimary";
                    break;
                case eState.Link:
                    back = "Transparent"; text = "Hiperlink"; border = "Transparent";
                    break;
                case eState.Secondary:
                    back = "Transparent"; text = "Primary"; border = "Primary";
                    break;
                default:
                    back = "Primary"; text = "PageBackground"; border = "Primary";
                    break;
            }
            // The override replaces only the background key; border and text still come from
            // State. For example, Secondary with override "X" gives background X, border Primary
            // and text Primary.
            if (!string.IsNullOrEmpty(BackgroundEditColorRes))
                back = BackgroundEditColorRes;

            // SetDynamicResource binds to a resource key, so changing that resource later updates
            // the colours without another ApplyState call.
            SetDynamicResource(BackgroundColorProperty, back);
            SetDynamicResource(BorderColorProperty, border);
            cText.SetDynamicResource(Label.TextColorProperty, text);
        }

        private void OnTapped()
        {
            // When IsEnabled is false, both Clicked and the command are blocked; the gesture
            // recognizer stays attached.
            if (!IsEnabled)
                return;

            Clicked?.Invoke(this, EventArgs.Empty);
            // CanExecute gets the same CommandParameter that Execute gets. Clicked has already
            // fired even when the command refuses to run.
            if (TapCommand != null && TapCommand.CanExecute(CommandParameter))
                TapCommand.Execute(CommandParameter);
        }
    }
}
