/*
 * Drives a sign-up form. RegisterCommand checks the bound Email and Password locally, sends the
 * registration through the users API manager and reports the result in popups. Two more commands
 * open web pages in the system browser. After a successful registration, dismissing the
 * confirmation popup runs RegisterAction and then returns to the root page.
 */
using System;
using System.Windows.Input;
using landavik.Common.ViewModels;
using evsaNor.Repository.Exceptions;
using evsaNor.Sync.Tools;
using Xamarin.Essentials;
using Xamarin.Forms;
using landavik.Common.Managers;
using landavik.Common.Managers.UsersApiManager;
using landavik.Common.Services;
using landavik.Common.Logging;

namespace landavik.Mobile.ViewModels
{
	public class RegisterViewModel : BaseViewModel
	{
		#region Fields
		private readonly IUsersApiManager usersApiManager;
		private readonly IPopupService popupService;

		string _email = string.Empty;
		string _password = string.Empty;

		bool _isEmailInvalid;
		bool _isPasswordInvalid;

		bool regulationsAccepted;

		ICommand _registerCommand;
		ICommand _policyCommand;
		ICommand _rulesCommand;
		#endregion

		#region Public methods
		public RegisterViewModel() : base()
		{
			usersApiManager = Common.AFContainer.UsersApiManager;
			popupService = Common.AFContainer.PopupService;
		}

		/// <summary>
		/// Because this is async void, every exception is handled here. finally closes the progress
		/// dialog on every path, including the early return after failed validation, before any
		/// dialog was shown.
		/// </summary>
		private async void OnRegister()
		{
			try
			{
				ClearValidation();
				IsEmailInvalid = !Validators.CheckEmail(Email);
				// A password shorter than six characters is rejected before any request is sent.
				IsPasswordInvalid = Password.Length < 6;
				if (IsEmailInvalid || IsPasswordInvalid)
				{
					return;
				}

				ShowProgressDialog(AppResources.RegistrationWait);

				var sEmail = Email.ToLower().Trim();
				var registerResponse = await usersApiManager.Register(sEmail, Password);
				// An empty or null response means success; any other text is the error message
				// shown to the user.
				if (string.IsNullOrEmpty(registerResponse))
				{
					var message = string.Format(AppResources.RegistrationMessage, sEmail);
					popupService.Show("", message, AppResources.Close, () =>
					{
						// Runs only after the user closes the success popup, before navigating
						// back to the root page.
						RegisterAction?.Invoke();
						NavigationPopToRootAsync();
					});
				}
				else
				{
					await popupService.ShowInformation(AppResources.Error, registerResponse, AppResources.Close);
				}
			}
			catch (NoInternetConnectionException)
			{
				await popupService.ShowInformation(AppResources.Error, AppResources.NoInternet, AppResources.Close);
			}
			catch (Exception exp)
			{
				// Errors other than a missing connection are logged and reported as a generic
				// service failure.
				LogErrorManager.LogError(exp, nameof(RegisterViewModel), "Register");
				await popupService.ShowInformation(AppResources.Error, AppResources.ERR_ServiceNotResponding, AppResources.Close);
			}
			finally
			{
				CloseProgressDialog();
			}
		}

        public void ClearValidation()
		{
			IsEmailInvalid = false;
            IsPasswordInvalid = false;
		}

		/// <summary>
		/// Action called when registration finished
		/// </summary>
		public Action RegisterAction;
		#endregion

		#region Properties
		/// <summary>
		/// Gets/sets the email
		/// </summary>
		public string Email
		{
            get => _email;
            // Every assigned value is lower-cased; null stays null.
            set => SetProperty(ref _email, value?.ToLower());
		}

		/// <summary>
		/// Gets/sets the password
		/// </summary>
		public string Password
		{
			get => _password;
			set => SetProperty(ref _password, value);
		}

		public bool IsEmailInvalid
		{
			get => _isEmailInvalid;
			set => SetProperty(ref _isEmailInvalid, value);
		}

		public bool IsPasswordInvalid
		{
			get => _isPasswordInvalid;
			set => SetProperty(ref _isPasswordInvalid, value);
		}

		public bool RegulationsAccepted
        {
            get => regulationsAccepted;
            set
            {
                SetProperty(ref regulationsAccepted, value);
                // Also notifies RegisterButtonVisible, so bindings on that name are re-read
                // whenever acceptance changes.
                OnPropertyChanged("RegisterButtonVisible");
            }
        }
		#endregion

		#region Commands
		/// <summary>
		/// Register Command
		/// </summary>
		public ICommand RegisterCommand => _registerCommand ??
					(_registerCommand = new Command(() => OnRegister()));

		/// <summary>
		/// Policy Command
		/// </summary>
		public ICommand PolicyCommand => _policyCommand ??
					(_policyCommand = new Command(async () => await Launcher.OpenAsync(new Uri("https://finance-app.example/polityka-bezpieczenstwa"))));

		/// <summary>
		/// Each command is created on first access and then cached; this one and PolicyCommand open
		/// fixed pages through the launcher.
		/// </summary>
		public ICommand RulesCommand => _rulesCommand ??
					(_rulesCommand = new Command(async () => await Launcher.OpenAsync(new Uri("https://finance-app.example/dokm/info-rejestracja"))));
        #endregion
    }
}
