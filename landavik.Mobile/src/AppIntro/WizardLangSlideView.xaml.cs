using System;
using landavik.Common.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.AppIntro
{
    /// <summary>
    /// First intro slide: the choice of the application language. LangChanged gets "pl" or "en".
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardLangSlideView : ContentView
    {
        public Action<string> LangChanged;

        public WizardLangSlideView(INavigation nav)
        {
            InitializeComponent();

            var languages = LANDAVIKGlobal.GetApplicationLanguages();
            cPl.Text = languages["pl"];
            cEn.Text = languages["en"];
        }

        private void Pl_Clicked(object sender, EventArgs e)
        {
            Select("pl");
        }

        private void En_Clicked(object sender, EventArgs e)
        {
            Select("en");
        }

        /// <summary>
        /// Marks the chosen language's button and reports the choice.
        /// </summary>
        private void Select(string lang)
        {
            cPl.State = lang == "pl" ? LANDAVIKButton.eState.Active : LANDAVIKButton.eState.NotActive;
            cEn.State = lang == "en" ? LANDAVIKButton.eState.Active : LANDAVIKButton.eState.NotActive;
            LangChanged?.Invoke(lang);
        }
    }
}
