/*
 * Builds an app intro wizard whose first slide picks a language and whose other slides show images
 * for that language. The factory sets the colors and button texts, sends both skip and done to one
 * close handler, and picks PL or EN images from the stored language parameter. When the language
 * slide reports a choice, OnLangChange reloads the slide images and the skip and next texts, and
 * stores the choice in _lang. On close, a stored language is applied and broadcast before Closed
 * fires.
 */
using System;
using System.Collections.Generic;
using landavik.AppIntro;
using Xamarin.Forms;

namespace landavik.Mobile.AppIntro
{
    public class LANDAVIKAppIntroView: AnimatedSimpleAppIntro
    {
        /// <summary>
        /// Stays empty until the language slide reports a choice, and OnCloseView applies a
        /// language only when this is non-empty.
        /// </summary>
        private string _lang = string.Empty;
        /// <summary>
        /// Invoked last in OnCloseView, after any chosen language has been applied and broadcast.
        /// </summary>
        public Action Closed;

        /// <summary>
        /// The base gets a null slide sequence; the factory supplies the slides later through
        /// SetSlides.
        /// </summary>
        public LANDAVIKAppIntroView() : base(default(IEnumerable<object>))
        {
                    
        }

        public static LANDAVIKAppIntroView CreateAnimatedSampleAppIntro()
        {
            var intro = new LANDAVIKAppIntroView
            {
                ShowPositionIndicator = true,
                BackgroundColor = (Color) Application.Current.Resources["PageBackground"],
                BackText = landavik.Common.Resources.CommonResources.BackButtonText,
                SkipText = landavik.Common.Resources.CommonResources.WebViewSkipText,
                NextText = landavik.Common.Resources.CommonResources.WebViewNextText,
                DoneText = landavik.Common.Resources.CommonResources.WebViewCloseText
            };
            // Skip and done share one handler, so skipping also applies a language picked on the
            // first slide.
            intro.OnSkipButtonClicked = intro.OnCloseView;
            intro.OnDoneButtonClicked = intro.OnCloseView;

            var langView = new WizardLangSlideView(intro.Navigation);
            langView.LangChanged = intro.OnLangChange;

            var defLang = LANDAVIKGlobal.Lang2CultureInfo(landavik.Common.AFContainer.ParamManager
                    .GetParamString(evsaNor.Repository.Repositories.ParamRepository.eParam.LanguageAndRegion))
                .TwoLetterISOLanguageName.ToUpper();

            // Any language other than PL falls back to EN, e.g. "DE" gives "EN" and so the
            // EkranyStartowe1_EN.jpg image.
            var strLang = defLang == "PL" ? "PL" : "EN";

            // OnLangChange rebuilds image names from slide indexes, so the order here, including
            // images 3 and 2 at indexes 2 and 3, must stay in step with it.
            var slides = new List< object >
            {
                langView,
                new Wizard1SlideView($"EkranyStartowe1_{strLang}.jpg",strLang),
                new LANDAVIKImageSlideView($"EkranyStartowe3_{strLang}.jpg"),
                new LANDAVIKImageSlideView($"EkranyStartowe2_{strLang}.jpg"),
                new LANDAVIKImageSlideView($"EkranyStartowe4_{strLang}.jpg"),
                new LANDAVIKImageSlideView($"EkranyStartowe5_{strLang}.jpg"),
                new Wizard1SlideView($"EkranyStartowe6_{strLang}.jpg",strLang)
            };

            intro.SetSlides(slides);
            return intro;
        }

        private void OnLangChange(string lang)
        {
           // A repeated report of the same language does nothing.
           if(_lang != lang)
            {
                _lang = lang;
                
                // The comparison is case-sensitive: "pl" gives PL and any other value gives EN.
                var strLang = lang == "pl" ? "PL" : "EN";
                var slideList = (List<object>)Slides;

                // Index 0 is the language slide and is skipped; other slides load the image named
                // after their index, except that indexes 2 and 3 keep their swapped images 3 and 2.
                for (var i = 1; i < slideList.Count; i++)
                {
                    var n = i == 2 ? 3 : i == 3 ? 2 : i;
                    // Each slide is tested against both slide types, and a slide of neither type
                    // keeps its image.
                    var s = slideList[i] as Wizard1SlideView;
                    if (s != null)
                    {
                     s.SetImage($"EkranyStartowe{n}_{strLang}.jpg", strLang);
                    }

                    var img = slideList[i] as LANDAVIKImageSlideView;
                    if (img != null)
                    {
                        img.SetImage($"EkranyStartowe{n}_{strLang}.jpg");
                    }
                }

                var locale = LANDAVIKGlobal.Lang2CultureInfo(_lang);
                // Only the skip and next texts follow the new locale; the back and done texts keep
                // their values from the factory.
                SkipText = landavik.Common.Resources.CommonResources.ResourceManager.GetString("WebViewSkipText", locale);
                NextText = landavik.Common.Resources.CommonResources.ResourceManager.GetString("WebViewNextText", locale);
            }
        }

        private void OnCloseView()
        {
            if (!string.IsNullOrEmpty(_lang))
            {
                LANDAVIKGlobal.SetCurrentLanguage(_lang, false);
                // The language string is sent as the message sender.
                MessagingCenter.Send(_lang, LANDAVIKMessages.msgApplicationLanguageChanged);
            }

            Closed?.Invoke();

        }
        
   }
}
