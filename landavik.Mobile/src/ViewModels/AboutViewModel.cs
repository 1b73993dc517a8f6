/*
 * View model for a help screen that reports the login state, the selected database name, the app
 * version and a test-server flag. Each is read from a parameter manager taken from a container at
 * construction. Three commands are built on first access and cached in public fields: one
 * navigates back when no login is active, one opens a modal database selection page, and one asks
 * the main page to show update information.
 */
using System.Windows.Input;
using Xamarin.Forms;
using landavik.Common;
using landavik.Common.Managers.DataManagers;
using landavik.Common.ViewModels;
using landavik.Mobile.Views;
using evsaNor.Repository.Repositories.ApiRepository;
using evsaNor.Repository.Repositories.ParamRepository;

namespace landavik.Mobile.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        private readonly IParamManager _paramManager;

        public AboutViewModel()
        {
            _paramManager = AFContainer.ParamManager;
            Title = AppResources.Help;
        }

        /// <summary>
        /// Returns the stored login only while a login is active; otherwise it returns a localized
        /// placeholder text.
        /// </summary>
        public string CurentUserLogin
        {
            get
            {
                if (_paramManager.IsActiveLogin())
                    return _paramManager.CurrentUserLogin;

                return AppResources.Login_Empty;
            }
        }

        public Color LoginColor
        {
            get
            {
                if (!_paramManager.IsActiveLogin())
                    return Color.Red;

                return Color.Green;
            }
        }

        /// <summary>
        /// Yields an empty string when no current database is set.
        /// </summary>
        public string CurrentDatabaseName => _paramManager.GetCurrentFamilyDb()?.Name ?? string.Empty;

        public string ApplicationVersion => LANDAVIKGlobal.GetApplicationVersion();

        public bool TestEnvironment => ApiBaseRepository.IsTestServer();

        public ICommand loginTapCommand;
        public ICommand databaseTapCommand;
        public ICommand whatNewCommand;

        public ICommand LoginTapCommand
        {
            get
            {
                // The null-coalescing assignment builds the command once and reuses it on later
                // reads.
                return loginTapCommand ?? (loginTapCommand = new Command(async () =>
                {
                    if (!_paramManager.IsActiveLogin())
                        await NavigationPopAsync();
                }));
            }
        }

        public ICommand DatabaseTapCommand
        {
            get
            {
                return databaseTapCommand ?? (databaseTapCommand = new Command(async () =>
                {
                    await NavigationPushModalAsync(new NavigationPage(new FamilyDbSelectionPage(null)));
                }));
            }
        }

        public ICommand WhatNewCommand
        {
            get
            {
                return whatNewCommand ?? (whatNewCommand = new Command(async () =>
                {
                    // If the main page is not a MainPage, the command does nothing.
                    var page = Application.Current.MainPage as MainPage;
                    if (page != null)
                        await page.ShowUpdateInfo();
                }));
            }
        }
    }
}
