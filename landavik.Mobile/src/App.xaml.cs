/*
 * Sets up the app and reacts to its lifecycle events. The constructor keeps the type container and
 * launch arguments, logs any unhandled exception, and applies the theme, the Android resize input
 * mode and the culture before building the main page. A language-change message rebuilds the main
 * page with the same launch arguments. Start and sleep can each launch a data sync, under their
 * own settings, when a login is active and no sync is marked as running.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using landavik.Common;
using landavik.Common.Logging;
using landavik.Common.Managers.SynchronizationManager;
using landavik.Mobile.Themes;
using landavik.Mobile.Views;
using evsaNor.Repository.Repositories.ParamRepository;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using LANDAVIKParams = landavik.Common.Managers.DataManagers.IParamManager;
using LANDAVIKLogger = landavik.Common.Logging.LogErrorManager;

namespace landavik.Mobile
{
    public partial class App
    {
        public static AFContainer TypesContainer;
        /// <summary>
        /// Starts true, so the app counts as backgrounded until OnStart or OnResume clears the
        /// flag.
        /// </summary>
        private static bool _appIsInBackground = true; 
        public static bool AppIsInBackground => _appIsInBackground;
        private readonly System.Collections.Generic.Dictionary<string, object> _startArgs;

        public App(AFContainer afContainer, System.Collections.Generic.Dictionary<string, object> startArgs = null)
        {
            _startArgs = startArgs;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TypesContainer = afContainer;
            // The container is initialized before the culture step and the main page construction
            // below.
            TypesContainer.Initialize();
            InitializeComponent();
	        Device.SetFlags(new[] { "CollectionView_Experimental", "SwipeView_Experimental" });

            ThemeManager.Init();
            global::Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            HandleSettingCultureProcess();

            MessagingCenter.Subscribe<string>(this, LANDAVIKMessages.msgApplicationLanguageChanged,
                HandleRestartApplication4LanguageChange);
            MainPage = new MainPage(startArgs);
        }

        private void HandleRestartApplication4LanguageChange(string lang)
        {
            MainPage = new MainPage(_startArgs);
        }

        private void HandleSettingCultureProcess()
        {
            LANDAVIKCommon.SystemCulture = CultureInfo.CurrentCulture;
            var selectedLanguage = AFContainer.ParamManager.GetParamString(eParam.appLanguage);
            // The stored language string is passed on, together with a flag that is true only when
            // it equals "DEVICE".
            LANDAVIKGlobal.SetCurrentLanguage(selectedLanguage, selectedLanguage == "DEVICE");
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var serializedException = JsonConvert.SerializeObject(e);
            // Wait blocks the handler until the logging call returns.
            Task.Run(() => { LANDAVIKLogger.LogError("CurrentDomain_UnhandledException: " + serializedException); })
                .Wait();
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            try
            {
                LANDAVIKLogger.TrySendLogsToCloude();
                LANDAVIKParams params_ = AFContainer.ParamManager;
                // On start, a sync runs only when logged in, no sync is flagged as in progress,
                // and autoSyncEnabled is set.
                if (params_.IsActiveLogin() && !params_.GetParamBool(eParam.autoSyncInProgress)
                                                           && params_.GetParamBool(eParam.autoSyncEnabled))
                {
                    RunSynchronizationWithApiExecuted();
                }

                //Update UserInfo is the Device...
                AFContainer.UsersApiManager.UpdateUserInfo(true);
                // Set last, so if a call above throws, the empty catch swallows it and the flag
                // stays true.
                _appIsInBackground = false;
            }
            catch
            {
            }
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
            _appIsInBackground = true;
            LANDAVIKParams params_ = AFContainer.ParamManager;
            // Unlike OnStart, sleep checks autoSyncSleep rather than autoSyncEnabled.
            if (params_.IsActiveLogin() && !params_.GetParamBool(eParam.autoSyncInProgress) && AFContainer.ParamManager.GetParamBool(eParam.autoSyncSleep))
            {
                RunSynchronizationWithApiExecuted();
            }
        }

        /// <summary>
        /// Because this is async void, callers do not wait for it, and the refresh message is sent
        /// only after SynchronizeData completes.
        /// </summary>
        private async void RunSynchronizationWithApiExecuted()
        {
            await new SynchronizationApiManager(true).SynchronizeData();
            MessagingCenter.Send<object>(this, LANDAVIKMessages.msgRefreshTransactionList);
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            _appIsInBackground = false;
            ThemeManager.CheckTheme();
            // Resume passes false here, whereas OnStart passes true.
            AFContainer.UsersApiManager.UpdateUserInfo(false);
        }
    }
    
}
