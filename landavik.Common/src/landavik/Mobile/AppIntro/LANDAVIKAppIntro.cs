/*
 * Builds an animated intro carousel from the given page definitions, with a position indicator,
 * and takes its background and button texts from app resources.
 */
using System.Collections.Generic;
using landavik.AppIntro;
using landavik.Common;
using landavik.Common.Resources;
using Xamarin.Forms;

namespace landavik.Mobile.AppIntro
{
    public static class LANDAVIKAppIntro
    {
        public static AnimatedSimpleAppIntro CreateAnimatedSampleAppIntro(List<object> pagesDefinition)
        {
            // The background is looked up in the running application's resources, so the
            // PageBackground key must exist first.
            var appintro = new AnimatedSimpleAppIntro(pagesDefinition)
            {
                // This values can be alse set via XAML.
                ShowPositionIndicator = true,
                BackgroundColor = (Color)Application.Current.Resources["PageBackground"],
                BackText = CommonResources.BackButtonText,
                SkipText = CommonResources.WebViewSkipText,
                DoneText = CommonResources.WebViewCloseText
            };

            return appintro;
        }
    }
}
