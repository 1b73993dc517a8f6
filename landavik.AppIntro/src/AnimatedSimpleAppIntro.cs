using System;
using System.Collections.Generic;
using System.Linq;
using landavik.AppIntro.Views;
using Xamarin.Forms;

namespace landavik.AppIntro
{
    /// <summary>
    /// Intro host page: shows one slide at a time with a bottom bar of Back, Skip, a position
    /// indicator, Next and Done. A slide is either a View, shown as it is, or a definition object
    /// that becomes the BindingContext of one of the slide views in landavik.AppIntro.Views.
    /// Skip and Done close the page and then run OnSkipButtonClicked / OnDoneButtonClicked.
    /// </summary>
    public class AnimatedSimpleAppIntro : ContentPage
    {
        private readonly ContentView _slideHost;
        private readonly Button _backButton;
        private readonly Button _skipButton;
        private readonly Button _nextButton;
        private readonly Button _doneButton;
        private readonly Label _positionIndicator;

        private List<object> _slides = new List<object>();
        private List<View> _slideViews = new List<View>();
        private int _position;

        private bool _showPositionIndicator = true;
        private string _backText = "Back";
        private string _skipText = "Skip";
        private string _nextText = "Next";
        private string _doneText = "Done";

        public Action OnSkipButtonClicked;
        public Action OnDoneButtonClicked;

        public AnimatedSimpleAppIntro(IEnumerable<object> slides)
        {
            _slideHost = new ContentView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            _backButton = new Button { BackgroundColor = Color.Transparent };
            _skipButton = new Button { BackgroundColor = Color.Transparent };
            _nextButton = new Button { BackgroundColor = Color.Transparent };
            _doneButton = new Button { BackgroundColor = Color.Transparent };
            _positionIndicator = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            _backButton.Clicked += (s, e) => MoveTo(_position - 1);
            _nextButton.Clicked += (s, e) => MoveTo(_position + 1);
            _skipButton.Clicked += (s, e) => Close(OnSkipButtonClicked);
            _doneButton.Clicked += (s, e) => Close(OnDoneButtonClicked);

            var bar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 0),
                Children = { _backButton, _skipButton, _positionIndicator, _nextButton, _doneButton }
            };

            Content = new StackLayout
            {
                Spacing = 0,
                Children = { _slideHost, bar }
            };

            if (slides != null)
            {
                SetSlides(slides);
            }
            else
            {
                UpdateControls();
            }
        }

        public bool ShowPositionIndicator
        {
            get => _showPositionIndicator;
            set { _showPositionIndicator = value; UpdateControls(); }
        }

        public string BackText
        {
            get => _backText;
            set { _backText = value; UpdateControls(); }
        }

        public string SkipText
        {
            get => _skipText;
            set { _skipText = value; UpdateControls(); }
        }

        public string NextText
        {
            get => _nextText;
            set { _nextText = value; UpdateControls(); }
        }

        public string DoneText
        {
            get => _doneText;
            set { _doneText = value; UpdateControls(); }
        }

        /// <summary>
        /// The slides as given to SetSlides; a List&lt;object&gt; is kept as the same instance.
        /// </summary>
        public IEnumerable<object> Slides => _slides;

        public void SetSlides(IEnumerable<object> slides)
        {
            _slides = slides as List<object> ?? (slides ?? Enumerable.Empty<object>()).ToList();
            _slideViews = _slides.Select(CreateSlideView).ToList();
            _position = 0;
            _slideHost.Content = _slideViews.FirstOrDefault();
            UpdateControls();
        }

        /// <summary>
        /// A definition object is shown by the slide view whose bindings fit it: a switch or
        /// checkbox slide when it has SwitchIsChecked or CheckboxIsChecked, the Lottie slide when its
        /// Icon names a .json animation, the image slide otherwise.
        /// </summary>
        private static View CreateSlideView(object slide)
        {
            if (slide is View view)
                return view;

            Type type = slide?.GetType();
            View slideView;
            if (type?.GetProperty("SwitchIsChecked") != null)
                slideView = new AnimatedSwitchSlideView();
            else if (type?.GetProperty("CheckboxIsChecked") != null)
                slideView = new AnimatedCheckboxSlideView();
            else if (type?.GetProperty("Icon")?.GetValue(slide) is string icon
                     && icon.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                slideView = new AnimatedButtonSlideView();
            else
                slideView = new ButtonSlideView();

            slideView.BindingContext = slide;
            return slideView;
        }

        private void MoveTo(int position)
        {
            if (position < 0 || position >= _slideViews.Count)
                return;

            _position = position;
            _slideHost.Content = _slideViews[position];
            UpdateControls();
        }

        private async void Close(Action handler)
        {
            // The page is closed first, so a handler that opens another page opens it on top of
            // the page that was under the intro.
            if (Navigation.ModalStack.Contains(this))
                await Navigation.PopModalAsync();
            else if (Navigation.NavigationStack.LastOrDefault() == this)
                await Navigation.PopAsync();

            handler?.Invoke();
        }

        private void UpdateControls()
        {
            int count = _slideViews.Count;
            bool isLast = _position >= count - 1;

            _backButton.Text = BackText;
            _skipButton.Text = SkipText;
            _nextButton.Text = NextText;
            _doneButton.Text = DoneText;

            _backButton.IsVisible = _position > 0;
            _skipButton.IsVisible = !isLast;
            _nextButton.IsVisible = !isLast;
            _doneButton.IsVisible = isLast;

            _positionIndicator.IsVisible = ShowPositionIndicator && count > 1;
            _positionIndicator.Text = string.Concat(Enumerable.Range(0, count).Select(i => i == _position ? "\u25CF" : "\u25CB"));
        }
    }
}
