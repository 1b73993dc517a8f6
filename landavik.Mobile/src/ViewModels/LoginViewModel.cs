/*
 * Runs the login screen: it checks the typed credentials with the users API and loads the family
 * database list. It then either initialises the local data or only seeds currency data, refreshes
 * the push-notification registration and broadcasts the logged-in message. Every outcome is turned
 * into bindable flags and an optional popup. Failures are handled inside OnLogin, each exception
 * type mapping to a message or a visibility flag, and the progress dialog is always closed in
 * finally. Extra commands open registration, start a password reset or resend the activation mail.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using evsaNor.Repository;
using evsaNor.Repository.Exceptions;
using evsaNor.Repository.Repositories.AccountRepository;
using evsaNor.Repository.Repositories.CurrencyRepository;
using evsaNor.Repository.Repositories.ParamRepository;
using landavik.Common;
using landavik.Common.Logging;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Managers.UsersApiManager;
using landavik.Common.Services;
using landavik.Common.ViewModels;
using landavik.Mobile.Views;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private string login;
        private string password;
        private bool incorrectLoginDataVisible;
        private bool noInternetVisible;
        private bool instructionsFromRegistrationVisible;

        private ICommand _loginCommand;
        private ICommand _registerCommand;
        private ICommand _resetPasswordCommand;
        private ICommand _resendActivationMailCommand;


        /// <summary>
        /// A plain field, not a property, so setting it raises no change event. LoginErrorText only
        /// shows a new value once IncorrectLoginDataVisible is set afterwards. A non-empty value at
        /// the end of OnLogin also triggers the popup.
        /// </summary>
        public string LoginErrorMessage = string.Empty;

        readonly IUsersApiManager _usersApiManager;
        readonly IParamManager _paramManager;
        readonly IWebService _webService;



        public LoginViewModel()
        {
            _usersApiManager = AFContainer.UsersApiManager;
            _paramManager = AFContainer.ParamManager;
            _webService = AFContainer.WebService;
        }

        /// <summary>
        /// Reakcja na przycisk zaloguj (wykonuje procedurę logowania)
        /// </summary>
        private async void OnLogin()
        {
            try
            {
                ShowProgressDialog();
                IncorrectLoginDataVisible = false;
                NoInternetVisible = false;
                LoginErrorMessage = string.Empty;
                // Blank credentials reuse the UnauthorizedAccessException path, so they give the
                // same "incorrect data" flag as a rejected login and no popup.
                if (string.IsNullOrWhiteSpace(Login) ||
                        string.IsNullOrWhiteSpace(Password))
                {
                    throw new UnauthorizedAccessException();
                }

                if (await _usersApiManager.TryLoginAsync(Login, Password))
                {
                    // Sprobujemy połączyć się a bazą
                    var familyList = await _usersApiManager.GetCloudFamilyDbList(true);
                    // A successful login with a null or empty database list is shown as incorrect
                    // login data. The later block then skips all initialisation.
                    if (familyList == null || !familyList.Any())
                    {
                        IncorrectLoginDataVisible = true;
                    }

                    if (!IncorrectLoginDataVisible)
                    {
                        // Example: a single database with Active false gives "NewAccount". Two
                        // databases, or one active database, give "OldAccount". The value is also
                        // the payload of the logged-in message.
                        var databaseParam = familyList.Count == 1 && !familyList[0].Active
                            ? "NewAccount"
                            : "OldAccount";

                        // Read before SetCurrentFamilyDbList, so it tells whether a family
                        // database id was already stored on the device before this login.
                        bool storedDb = !string.IsNullOrWhiteSpace(_paramManager.GetParamString(eParam.FamilyDbId));
                        // Ustawiam od razu parametr, bo pokazywana strona logowania i od razu
                        // wykonywane jest OnUserLogedIn i odczyt informacji o bazach
                        _paramManager.SetCurrentFamilyDbList(familyList);

                        // A stored database or a new account leads to full data initialisation. An
                        // old account with nothing stored only gets currency seed data in the app
                        // language.
                        if (storedDb ||
                            databaseParam != "OldAccount")
                        {
                            await AFContainer.DataBaseManager.InitData(null, true);
                        }
                        else
                        {
                            AFContainer.CurrencyManager.SeedData(LANDAVIKCommon.AppLanguage);
                        }

                        _paramManager.ResetParam();
                        await RefreshNotificationRegistration();

                        _usersApiManager.UpdateUserInfo(true);

                        // MenuPageViewModel subscribes to this message: it rebuilds the menu and
                        // passes databaseParam to the main page's after-login view.
                        Xamarin.Forms.MessagingCenter.Send(databaseParam, LANDAVIKMessages.msgUserLoggedIn);
                        InstructionsFromRegistrationVisible = false;
                    }
                }
            }
            catch (AccountNotActivatedException)
            {
                // The message is set before IncorrectLoginDataVisible so that its change
                // notification makes LoginErrorText show this text instead of the default one.
                LoginErrorMessage = AppResources.ERR_AccountNotActivated;
                IncorrectLoginDataVisible = true;
                InstructionsFromRegistrationVisible = true;
            }
            catch (AccountDeletingException)
            {
                LoginErrorMessage = AppResources.ERR_AccountDuringDeletingProcess;
            }
            catch (ServiceUnavailableException)
            {
                LoginErrorMessage = AppResources.ERR_ServiceNotResponding;
            }
            catch (IncorrectEmailAddressException)
            {
                LoginErrorMessage = AppResources.ERR_EmailHasNotBeenSent;
            }
            catch (NoInternetConnectionException)
            {
                // Only the no-internet flag is set and LoginErrorMessage stays empty, so no popup
                // is shown for this case.
                NoInternetVisible = true;
            }
            catch (UnauthorizedAccessException)
            {
                IncorrectLoginDataVisible = true;
            }
            catch (Exception ex)
            {
                LogErrorManager.LogError(ex, "LoginViewModel", "OnLogin");
                LoginErrorMessage = AppResources.ERR_ServiceNotResponding;
            }
            finally
            {
                // The popup appears only for cases that filled LoginErrorMessage. Wrong
                // credentials and no internet are shown through the bound flags instead.
                if (!string.IsNullOrEmpty(LoginErrorMessage))
                {
                    await AFContainer.PopupService.ShowInformation(AppResources.Logging, LoginErrorMessage, AppResources.Close);
                }

                CloseProgressDialog();
            }
        }

        /// <summary>
        /// Reads the stored user id and renews the notification hub registration for it on a
        /// thread-pool thread, so the UI thread is not blocked.
        /// </summary>
        private async Task RefreshNotificationRegistration()
        {
            var userId = _paramManager.GetParamGuid(eParam.UserId);

            await Task.Run(() =>
            {
                AFContainer.NotificationHubService.RefreshRegistration(userId);
            });
        }

        /// <summary>
        /// Resets the form for a new attempt: the password and both error flags are cleared, while
        /// the login text is kept.
        /// </summary>
        public void CleanPage()
        {
            Password = string.Empty;
            IncorrectLoginDataVisible = false;
            NoInternetVisible = false;
        }

        #region Private property methods
        public string Login
        {
            get { return login; }
            // The login is stored lowercased. A null value stays null, because of the
            // null-conditional call.
            set { SetProperty(ref login, value?.ToLower()); }
        }
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }
        public bool IncorrectLoginDataVisible
        {
            get { return incorrectLoginDataVisible; }
            set
            {
                SetProperty(ref incorrectLoginDataVisible, value);
                // LoginErrorText depends on this flag, so its change is raised here to refresh the
                // bound error label.
                OnPropertyChanged(nameof(LoginErrorText));
            }
        }
        /// <summary>
        /// Returns the specific error message when one was set, and otherwise the generic
        /// incorrect-login text.
        /// </summary>
        public string LoginErrorText
        {
            get
            {
                if (!string.IsNullOrEmpty(LoginErrorMessage))
                {
                    return LoginErrorMessage;
                }

                return AppResources.IncorrectLoginData;
            }
        }
        public bool NoInternetVisible
        {
            get { return noInternetVisible; }
            set { SetProperty(ref noInternetVisible, value); }
        }
        public bool InstructionsFromRegistrationVisible
        {
            get { return instructionsFromRegistrationVisible; }
            set { SetProperty(ref instructionsFromRegistrationVisible, value); }
        }

        #endregion

        /// <summary>
        /// Created lazily once and reused. OnLogin is async void, so the command returns right away
        /// while the login continues.
        /// </summary>
        public ICommand LoginCommand
        {
            get
            {
                if (_loginCommand == null)
                {
                    _loginCommand = new Command(() =>
                    {
                        OnLogin();
                    });
                }
                return _loginCommand;
            }
        }

        public ICommand RegisterCommand
        {
            get
            {
                if (_registerCommand == null)
                {
                    _registerCommand = new Command(() =>
                    {
                        InstructionsFromRegistrationVisible = false;
                        // Assumes the application's main page is a MainPage and pushes the
                        // registration page on its Detail navigation stack.
                        var mp = Application.Current.MainPage as MainPage;
                        var rp = new RegisterPage();
                        // When the registration page calls this action, the registration
                        // instructions are shown back on the login page.
                        rp.RegisterAction = OnRegister;
                        mp.Detail.Navigation.PushAsync(rp);
                    });
                }
                return _registerCommand;
            }
        }

        private void OnRegister()
        {
            InstructionsFromRegistrationVisible = true;
        }

        public ICommand ResetPasswordCommand
        {
            get
            {
                if (_resetPasswordCommand == null)
                {
                    _resetPasswordCommand = new Command(() =>
                    {
                        _webService.RunResetPassword();
                    });
                }
                return _resetPasswordCommand;
            }
        }

        public ICommand ResendActivationMailCommand
        {
            get
            {
                if (_resendActivationMailCommand == null)
                {
                    _resendActivationMailCommand = new Command(async () =>
                    {
                        // Unlike the Login setter, this also trims the text and maps null to an
                        // empty string before the email check.
                        var login = (Login ?? string.Empty).ToLower().Trim();
                        if (!evsaNor.Sync.Tools.Validators.CheckEmail(login))
                        {
                            await AFContainer.PopupService.ShowInformation(AppResources.Error, AppResources.IncorrectEmail, AppResources.Close);
                            return;
                        }

                        var returnMail = await _usersApiManager.ResendMailActivity(login);
                        // An empty result counts as success and gives the confirmation popup. Any
                        // other string is shown as the error text.
                        if (string.IsNullOrEmpty(returnMail))
                        {
                            await AFContainer.PopupService.ShowInformation("", "Mail został wysłany.", AppResources.Close);
                        }
                        else
                        {
                            await AFContainer.PopupService.ShowInformation(AppResources.Logging, returnMail, AppResources.Close);
                        }
                    });
                }
                return _resendActivationMailCommand;
            }
        }
    }
}
