/*
 * Backs the settings screen by copying stored application parameters into bindable properties and
 * writing the user's changes back through the parameter manager. The constructor only resolves
 * services, so the fields keep their defaults until Reload runs; Reload fills them and raises the
 * change notifications itself. Most boolean setters write to storage only when the value differs
 * from the field, then let SetProperty update the field and notify. The theme lives in one
 * OSAppTheme field shown as three radio-style booleans, all routed through UpdateTheme. Commands
 * open pages and pickers, change language or primary currency, clear sync dates and start a
 * password reset.
 */
using landavik.Common;
using landavik.Common.Managers.BaseManagers;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Models;
using landavik.Common.Services;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Themes;
using landavik.Mobile.Views;
using evsaNor.Repository.Repositories.ParamRepository;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        readonly IParamManager _paramManager;
        readonly ICurrencyManager _currencyManager;
        readonly IPopupService _popupService;
        readonly IWebService _webService;

        /// <summary>
        /// Marks a sync date as unset: stored dates not later than this value display as empty, and
        /// ClearSynchDate writes it back to clear a date.
        /// </summary>
        public readonly DateTime MinSyncDate = new DateTime(1900, 1, 1);
        OSAppTheme _appTheme;
        bool _userLoggedIn;
        string _currentCulture;
        Currency primaryCurrency;
        bool contractorVisible;
        bool planVisible;
        bool _localizationEnabled;
        bool _synchronizationWithPcEnabled;
        bool _synchronizationWithApiEnabled;
        bool _runSyncWithApiOnStart;
        bool _runSyncWithApiOnClose;

        #region Constructor

        /// <summary>
        /// Services come from the static AFContainer; no parameter values are read here, which is
        /// why Reload is needed before the properties hold stored values.
        /// </summary>
        public SettingsViewModel()
        {
            _popupService = AFContainer.PopupService;
            _paramManager = AFContainer.ParamManager;
            _currencyManager = AFContainer.CurrencyManager;
            _webService = AFContainer.WebService;
        }

        protected override void InitializeData(InitParamBundle parameters = null)
        {
            base.InitializeData(parameters);
        }
        #endregion

        /// <summary>
        /// UserLoggedIn is set first because three of the flags below are ANDed with it. Values are
        /// written to the backing fields, not through the setters, so loading neither persists
        /// anything nor shows the logged-out popup; each notification is therefore raised by hand.
        /// </summary>
        public void Reload()
        {
            UserLoggedIn = _paramManager.IsActiveLogin();
            
            primaryCurrency = _currencyManager.GetPrimaryCurrency();
            OnPropertyChanged(nameof(CurrencyUserFriendly));

            planVisible = _paramManager.GetParamBool(eParam.PlanVisible);
            OnPropertyChanged(nameof(PlanVisible));

            // Example: the stored flag is true but no login is active, so the field becomes false
            // while the stored parameter stays true.
            _synchronizationWithPcEnabled = _paramManager.GetParamBool(eParam.SynchronizationWithPcEnabled) && UserLoggedIn;
            OnPropertyChanged(nameof(SynchronizationWithPcEnabled));

            _synchronizationWithApiEnabled = _paramManager.GetParamBool(eParam.SynchronizationWithApiEnabled) && UserLoggedIn;
            OnPropertyChanged(nameof(SynchronizationWithApiEnabled));

            _runSyncWithApiOnStart = _paramManager.GetParamBool(eParam.RunSyncWithApiOnStart);
            OnPropertyChanged(nameof(RunSyncWithApiOnStart));

            _runSyncWithApiOnClose = _paramManager.GetParamBool(eParam.RunSyncWithApiOnClose);
            OnPropertyChanged(nameof(RunSyncWithApiOnClose));

            contractorVisible = _paramManager.GetParamBool(eParam.ContractorVisible);
            OnPropertyChanged(nameof(ContractorVisible));

            _localizationEnabled = _paramManager.GetParamBool(eParam.AllowedLocalization) && UserLoggedIn;
            OnPropertyChanged(nameof(LocalizationEnabled));

            // The stored integer is cast straight to OSAppTheme; UpdateTheme applies it, refreshes
            // the three theme booleans and writes the same value back.
            var theme = (OSAppTheme)(_paramManager.GetParamInt(eParam.Theme));
            UpdateTheme(theme);

            // Goes through the setter so CurrentCultureTxt is refreshed as well.
            CurrentCulture = _paramManager.GetParamString(eParam.ApplicationLanguage);

            SetLastSynchronizationDateUserFriendly();

        }

        /// <summary>
        /// Both texts are cleared first, so a date that is not later than MinSyncDate leaves an
        /// empty string. These are plain auto-properties, so the notifications at the end are
        /// required for the UI to update.
        /// </summary>
        void SetLastSynchronizationDateUserFriendly()
        {
            LastSynchronizationPcDateUserFriendly = String.Empty;
            LastSynchronizationApiDateUserFriendly = String.Empty;

            var dt = _paramManager.GetParamDateTime(eParam.LastSynchronizationPcDate);
            // A strict comparison: a date equal to MinSyncDate, as written by ClearSynchDate,
            // counts as unset.
            if (dt > MinSyncDate)
            {
                LastSynchronizationPcDateUserFriendly = dt.ToString("dd.MM.yyyy HH:mm");
            }
            dt = _paramManager.GetParamDateTime(eParam.LastSynchronizationApiDate);
            if (dt > MinSyncDate)
            {
                LastSynchronizationApiDateUserFriendly = dt.ToString("dd.MM.yyyy HH:mm");
            }
            OnPropertyChanged(nameof(LastSynchronizationPcDateUserFriendly));
            OnPropertyChanged(nameof(LastSynchronizationApiDateUserFriendly));
        }

        /// <summary>
        /// Zmiana theme
        /// </summary>
        /// <param name="theme"></param>
        void UpdateTheme(OSAppTheme theme)
        {
            // Applies the theme before recording it, then notifies all three booleans, because
            // switching can turn one on and another off. The choice is persisted as its integer
            // value, the same form Reload reads.
            ThemeManager.ChangeTheme(theme, false);
            _appTheme = theme;
            OnPropertyChanged(nameof(ThemeDeviceActive));
            OnPropertyChanged(nameof(ThemeLightActive));
            OnPropertyChanged(nameof(ThemeDarkActive));
            AFContainer.ParamManager.SetParamInt(eParam.Theme,(int)theme);
        }

        public bool UserLoggedIn
        {
            get
            {
                return _userLoggedIn;
            }
            set
            {
                SetProperty(ref _userLoggedIn, value);
            }
        }
        public string CurrentCulture
        {
            get
            {
                return _currentCulture;
            }
            set
            {
                // CurrentCultureTxt is derived from this field, so it needs its own notification.
                SetProperty(ref _currentCulture, value);
                OnPropertyChanged(nameof(CurrentCultureTxt));
            }
        }
        /// <summary>
        /// Looks up the display name for the current culture key in the application language list.
        /// When the key is null, empty or not in the list, the entry under "DEVICE" is used
        /// instead.
        /// </summary>
        public string CurrentCultureTxt
        {
            get
            {
                var list = LANDAVIKGlobal.GetApplicationLanguages();
                string val;
                if (String.IsNullOrEmpty(_currentCulture) || !list.TryGetValue(_currentCulture, out val))
                {
                    list.TryGetValue("DEVICE", out val);
                }
                return val;
            }
        }
        public string CurrencyUserFriendly
        {
            get
            {
                // Empty until Reload or a currency selection has set primaryCurrency.
                return primaryCurrency?.FriendlyName ?? string.Empty;
            }
        }

        public bool ContractorVisible
        {
            get { return contractorVisible; }
            set
            {
                // Storage is written only on a real change; SetProperty then updates the field and
                // notifies.
                if (contractorVisible != value)
                {
                    _paramManager.SetParamBool(eParam.ContractorVisible, value);
                }
                SetProperty(ref contractorVisible, value);
            }
        }

        public bool PlanVisible
        {
            get { return planVisible; }
            set
            {
                if (planVisible != value)
                {
                    _paramManager.SetParamBool(eParam.PlanVisible, value);
                }
                SetProperty(ref planVisible, value);
            }
        }

        public bool LocalizationEnabled
        {
            get
            {
                return _localizationEnabled;
            }
            set
            {
                // When nobody is logged in, an information popup is shown and the requested value
                // is replaced with false, so the switch cannot turn on. The popup call is not
                // awaited, so the setter finishes at once. If the field was true, false is also
                // persisted.
                if (!_userLoggedIn)
                {
                    _popupService.ShowInformation(AppResources.Information, AppResources.Settings_FuncAvailableOnlyForLoggedUsers, AppResources.OK);
                    value = false;
                }

                if (_localizationEnabled != value)
                {
                    _paramManager.SetParamBool(eParam.AllowedLocalization, value);
                }
                SetProperty(ref _localizationEnabled, value);
            }
        }

        public bool SynchronizationWithPcEnabled
        {
            get
            {
                return _synchronizationWithPcEnabled;
            }
            set
            {
                // Same login guard as LocalizationEnabled: when logged out the value is forced to
                // false after the popup.
                if (!_userLoggedIn)
                {
                    _popupService.ShowInformation(AppResources.Information, AppResources.Settings_FuncAvailableOnlyForLoggedUsers, AppResources.OK);
                    value = false;
                }

                if (_synchronizationWithPcEnabled != value)
                {
                    _paramManager.SetParamBool(eParam.SynchronizationWithPcEnabled, value);
                }
                SetProperty(ref _synchronizationWithPcEnabled, value);
            }
        }

        public bool SynchronizationWithApiEnabled
        {
            get
            {
                return _synchronizationWithApiEnabled;
            }
            set
            {
                // Same login guard as LocalizationEnabled: when logged out the value is forced to
                // false after the popup.
                if (!_userLoggedIn)
                {
                    _popupService.ShowInformation(AppResources.Information, AppResources.Settings_FuncAvailableOnlyForLoggedUsers, AppResources.OK);
                    value = false;
                }

                if (_synchronizationWithApiEnabled != value)
                {
                    _paramManager.SetParamBool(eParam.SynchronizationWithApiEnabled, value);
                }
                SetProperty(ref _synchronizationWithApiEnabled, value);
            }
        }

        public bool RunSyncWithApiOnStart
        {
            get
            {
                return _runSyncWithApiOnStart;
            }
            set
            {
                // Unlike the sync switches, this one has no login check.
                if (_runSyncWithApiOnStart != value)
                {
                    _paramManager.SetParamBool(eParam.RunSyncWithApiOnStart, value);
                }
                SetProperty(ref _runSyncWithApiOnStart, value);
            }
        }
        public bool RunSyncWithApiOnClose
        {
            get
            {
                return _runSyncWithApiOnClose;
            }
            set
            {
                if (_runSyncWithApiOnClose != value)
                {
                    _paramManager.SetParamBool(eParam.RunSyncWithApiOnClose, value);
                }
                SetProperty(ref _runSyncWithApiOnClose, value);
            }
        }


        /// <summary>
        /// Plain auto-properties; ClearSynchDate and SetLastSynchronizationDateUserFriendly raise
        /// their notifications explicitly.
        /// </summary>
        public string LastSynchronizationPcDateUserFriendly { get; set; }

        public string LastSynchronizationApiDateUserFriendly { get; set; }




        /// <summary>
        /// Wartoci ThemeActive*
        /// </summary>
        public bool ThemeDeviceActive
        {
            // True only while the stored theme is Unspecified, which stands for following the
            // device setting.
            get { return _appTheme == OSAppTheme.Unspecified; }
            set
            {
                // Only a true value for a theme that is not already active switches the theme.
                // Setting false, or re-selecting the active theme, just raises a notification so
                // the bound control rereads the getter. Example: unchecking Dark while Dark is
                // active keeps _appTheme Dark, and the getter returns true again.
                if (value && _appTheme != OSAppTheme.Unspecified)
                {
                    UpdateTheme(OSAppTheme.Unspecified);
                }
                else
                {
                    OnPropertyChanged();
                }
            }

        }
        public bool ThemeLightActive
        {
            get { return _appTheme == OSAppTheme.Light; }
            set
            {
                // Same radio-style handling as ThemeDeviceActive, for the light theme.
                if (value && _appTheme != OSAppTheme.Light)
                {
                    UpdateTheme(OSAppTheme.Light);
                }
                else
                {
                    OnPropertyChanged();
                }
            }
        }
        public bool ThemeDarkActive
        {
            get { return _appTheme == OSAppTheme.Dark; }
            set
            {
                // Same radio-style handling as ThemeDeviceActive, for the dark theme.
                if (value && _appTheme != OSAppTheme.Dark)
                {
                    UpdateTheme(OSAppTheme.Dark);
                }
                else
                {
                    OnPropertyChanged();
                }
            }
        }



        #region Command

        /// <summary>
        /// Created on first access and then reused.
        /// </summary>
        ICommand languageSettingsTapCommand;
        public ICommand LanguageSettingsTapCommand =>
            languageSettingsTapCommand ?? (languageSettingsTapCommand = new Command(async () => await PickLanguageAction()));

        /// <summary>
        /// Shows the display names of the available languages. A chosen name is mapped back to its
        /// language key by the first entry whose value matches it.
        /// </summary>
        async Task PickLanguageAction()
        {
            string choice;
            try
            {
                var langs = LANDAVIKGlobal.GetApplicationLanguages();

                var items = langs.Values.ToArray();

                // The cancel button text is passed as the cancel option, so the check below
                // compares against that same string.
                choice = await AFContainer.PopupService.ShowChoiceList(AppResources.ApplicationLangChangeMsgWarning, landavik.Common.Resources.CommonResources.Cancel, null, items);

                if (choice != landavik.Common.Resources.CommonResources.Cancel)
                {
                    var lang = langs.FirstOrDefault(x => x.Value == choice).Key;

                    //Jak zmienisz język, to musisz przeczytać ponownie pliki
                    var task = Task.Run(() =>
                    {
                        LANDAVIKGlobal.SetCurrentLanguage(lang, false);

                        _paramManager.SetParamString(eParam.ApplicationLanguage, lang);
                        CurrentCulture = lang;
                    });

                    await ShowProgressTask(task, landavik.Common.Resources.CommonResources.DataPreparation);


                    // Sent only after the task has completed, so receivers see the new language
                    // already applied and stored.
                    MessagingCenter.Send<string>(lang, LANDAVIKMessages.msgApplicationLanguageChanged);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        ICommand currencyTapCommand;
        public ICommand CurrencyTapCommand =>
            currencyTapCommand ?? (currencyTapCommand = new Command(async () =>
            {
                // The primary currency can be changed only while TransactionManager reports an
                // empty table; otherwise an error popup is shown.
                if (AFContainer.TransactionManager.IsEmptyTable())
                {
                    var page = new CurrencySelectionPage();
                    await NavigationPushAsync(page);
                    // The selection handler is attached after the push has completed.
                    page.SelectEntityAction += Page_SelectCurrency;
                }
                else
                {
                    await AFContainer.PopupService.ShowInformation(AppResources.Information, AppResources.ERR_ChangePrimaryCurrency, "");
                }

            }));

        /// <summary>
        /// Updates the field, stores the currency Name as the primary currency parameter, then
        /// calls AccountManager.ChangePrimaryCurrency before refreshing the displayed name.
        /// </summary>
        private void Page_SelectCurrency(Currency currency)
        {
            primaryCurrency = currency;
            _paramManager.SetParamString(eParam.PrimaryCurrency, currency.Name);

            AFContainer.AccountManager.ChangePrimaryCurrency();
            OnPropertyChanged(nameof(CurrencyUserFriendly));
        }

        ICommand _buttonCommand;
        /// <summary>
        /// The command parameter picks the action, and unknown values do nothing. Both color keys
        /// open ColorsPage, passing the key itself as the "Theme" parameter.
        /// </summary>
        public ICommand ButtonCommand =>
            _buttonCommand ?? (_buttonCommand = new Command<string>(async (string arg) =>
            {
                switch (arg)
                {
                    case "CATEGORIES":
                        await NavigationPushAsync(new CategoriesPage());
                        break;
                    case "SUBCATEGORIES":
                        await NavigationPushAsync(new SubCategoriesPage());
                        break;
                    case "GCONTRACTORS":
                        await NavigationPushAsync(new ContractorGroupsPage());
                        break;
                    case "CONTRACTORS":
                        await NavigationPushAsync(new ContractorsPage());
                        break;
                    case "MARKERS":
                        await NavigationPushAsync(new MarkersPage());
                        break;
                    case "COLORSLIGHT":
                    case "COLORSDARK":
                        // Opened modally inside its own NavigationPage, as is the database
                        // selection page below.
                        await NavigationPushModalAsync(new NavigationPage(new ColorsPage(new InitParamBundle("Theme", arg))));
                        break;
                    case "BASE":
                        await NavigationPushModalAsync(new NavigationPage(new FamilyDbSelectionPage(null)));
                        break;
                    case "PASS":
                        _webService.RunChangePasswordPortalForm();
                        break;
                    case "RESET":
                        RunResetPassword();
                        break;
                    case "PORTAL":
                        _webService.RunPortalApp();
                        break;
                }
            }));

        /// <summary>
        /// A new Command is created on every read, unlike the cached commands above.
        /// </summary>
        public ICommand ClearLastDatePcClick
        {
            get
            {
                return new Command(() => ClearSynchDate(true));
            }
        }
        public ICommand ClearLastDateApiClick
        {
            get
            {
                return new Command(() => ClearSynchDate(false));
            }
        }

        /// <summary>
        /// True clears the PC sync date and false clears the API date. Writing MinSyncDate makes
        /// the date count as unset, so the next Reload also shows it as empty.
        /// </summary>
        private void ClearSynchDate(bool bPc)
        {

            if (bPc)
            {
                _paramManager.SetParamDateTime(eParam.LastSynchronizationPcDate, MinSyncDate);
                LastSynchronizationPcDateUserFriendly = string.Empty;
                OnPropertyChanged(nameof(LastSynchronizationPcDateUserFriendly));
            }
            else
            {
                _paramManager.SetParamDateTime(eParam.LastSynchronizationApiDate, MinSyncDate);
                LastSynchronizationApiDateUserFriendly = string.Empty;
                OnPropertyChanged(nameof(LastSynchronizationApiDateUserFriendly));

            }
        }
        
        /// <summary>
        /// Asks for confirmation with Yes/No buttons, and No has no action. On Yes, a
        /// "ResetPassword" request is posted with an empty body while IsBusy is true. The finally
        /// block clears IsBusy even when the call throws, in which case neither result popup
        /// appears. On a false result the manager's ErrorMessage is shown.
        /// </summary>
        private void RunResetPassword()
        {
            var apiManager = new WebApiManager();
            // The login is read once and reused in the confirmation text and both result messages.
            var sEmail = AFContainer.ParamManager.CurrentUserLogin;
            var sMessage =  $"Czy chcesz zresetować hasło dla konta '{sEmail}'?"+ Environment.NewLine+ Environment.NewLine +
                $"Na konto '{sEmail}' zostanie wysłany mail z linkiem do resetu hasła.";

            _popupService.Show("Uwaga", sMessage, AppResources.BtnYes, async () =>
            {
                bool bRes = false;

                try
                {
                    IsBusy = true;
                    bRes = await apiManager.PostDataToApi("ResetPassword", "");
                }
                finally
                {
                    IsBusy = false;
                }
                if (bRes)
                {
                    await _popupService.ShowInformation("Uwaga", $"Na konto pocztowe '{sEmail}' został wysłany mail z linkiem do resetu hasła.", "");
                }
                else
                {
                    await _popupService.ShowInformation("Uwaga", $"{apiManager.ErrorMessage}{Environment.NewLine}{Environment.NewLine}Spróbuj ponownie później.", "");

                }

            }, AppResources.BtnNo, null);

        }
        #endregion
    }
}
