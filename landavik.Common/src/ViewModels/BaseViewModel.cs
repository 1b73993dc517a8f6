/*
 * Creates Xamarin.Forms view models, binds them to a page or view, and gives subclasses hooks for
 * setup, data loading, reloading, validation and message subscription. The factory calls
 * InitializeViewModel and SubscribeMsg, sets the binding context, then runs InitializeData on a
 * background task that ends by setting InitVM. ReloadData waits for InitVM, then runs the
 * ReloadDataTask override under ShowProgressTask, which drives IsBusy and ProgressText for a
 * progress display. Navigation helpers share one INavigation and one flag that drops overlapping
 * pushes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace landavik.Common.ViewModels
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using landavik.AppIntro;
    using landavik.Mobile.AppIntro;
    using landavik.Common.Managers.DataManagers;
    using landavik.Common.ViewModels.Base;
    using landavik.Common.Resources;
    using evsaNor.Repository.Repositories;
    using evsaNor.Sync;

    public class BaseViewModel : INotifyPropertyChanged
    {
        private INavigation _navigation;

        private bool _initVM = false;

        private string _progressText;

        private bool _isBusy;

        /// <summary>
        /// Only this overload copies the page's Navigation into the view model. A view model
        /// created for a ContentView needs SetNavigation before any navigation helper is used.
        /// </summary>
        public static T CreateBaseViewModel<T>(Page page, InitParamBundle parameters = null) where T : BaseViewModel, new()
        {
            var vm = BindVM<T>(page, parameters);
            vm._navigation = page.Navigation;

            return vm;
        }

        public static T CreateBaseViewModel<T>(ContentView view, InitParamBundle parameters = null) where T : BaseViewModel, new()
        {
            return BindVM<T>(view, parameters);
        }

        /// <summary>
        /// Order matters: parameters and message subscriptions are applied before the binding
        /// context is set. InitializeData then runs on a background thread, and InitVM turns true
        /// only after it returns or, when it throws, after the error is shown.
        /// </summary>
        private static T BindVM<T>(BindableObject bo, InitParamBundle parameters = null) where T : BaseViewModel, new()
        {
            var vm = new T { InitVM = false };

            vm.InitializeViewModel(parameters);
            vm.SubscribeMsg();

            bo.BindingContext = vm;

            // Property changes raised by an InitializeData override fire on this background
            // thread, because OnPropertyChanged invokes handlers synchronously.
            Task.Run(() =>
            {
                try
                {
                    vm.InitializeData(parameters);
                    vm.InitVM = true;
                }
                catch (Exception e)
                {
                    vm.ShowException(e);
                    vm.InitVM = true;
                }
            });

            return vm;
        }

        public BaseViewModel()
        { }

        public BaseViewModel(INavigation nav)
        {
            _navigation = nav;
        }

        /// <summary>
        /// Subclasses that override this should call the base version to keep the "Title" parameter
        /// handling. A null bundle or a missing key leaves Title as the empty string.
        /// </summary>
        public virtual void InitializeViewModel(InitParamBundle parameters = null)
        {
            if (parameters != null)
            {
                if (parameters.TryGetString("Title", out var title))
                {
                    Title = title;
                }
            }
        }

        protected virtual void InitializeData(InitParamBundle parameters = null)
        {
        }

        public async Task ReloadData()
        {
            // Polls every 100 ms until the initial background load has finished, so a reload
            // and its progress display never start during that load.
            while (InitVM == false)
            {
                await Task.Delay(100);
            }

            // The default ReloadDataTask returns null, so a subclass that does not override it
            // makes ReloadData end with no progress display.
            var task = ReloadDataTask();

            if (task != null)
            {
                await ShowProgressTask(task, CommonResources.DataPreparation);
            }
        }

        public virtual void SubscribeMsg()
        {
        }

        public virtual void UnsubscribeMsg()
        {
        }

        /// <summary>
        /// Returning null means there is nothing to reload.
        /// </summary>
        protected virtual Task ReloadDataTask()
        {
            return null;
        }

        /// <summary>
        /// The default accepts everything and gives an empty message.
        /// </summary>
        public virtual bool Validate(out string msg)
        {
            msg = String.Empty;
            return true;
        }

        /// <summary>
        /// The dialog appears only if taskW is still running after 500 ms. A task that finishes
        /// within 500 ms never shows it. A failure of taskW is rethrown either way.
        /// </summary>
        protected async Task ShowProgressTask(Task taskW, string message = "")
        {
            bool bShowWindow = false;

            try
            {
                Task taskD = Task.Delay(500);

                await Task.WhenAny(taskW, taskD);

                // Example: a 2 s task lets the 500 ms delay win, so the dialog shows, WhenAll
                // waits out the remaining 1.5 s, and finally closes it. A 200 ms task wins
                // WhenAny, so taskD is still pending and no dialog appears.
                if (taskD.IsCompleted && !taskW.IsCompleted)
                {
                    bShowWindow = true;

                    ShowProgressDialog(message);
                }
                await Task.WhenAll(taskW);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (bShowWindow)
                {
                    CloseProgressDialog();
                }
            }
        }

        /// <summary>
        /// An empty message still displays text, because the ProgressText getter falls back to
        /// GlobalResource.PleaseWait.
        /// </summary>
        protected void ShowProgressDialog(string message = "")
        {
            IsBusy = true;
            ProgressText = message;
        }

        protected void CloseProgressDialog()
        {
            IsBusy = false;
            ProgressText = String.Empty;
        }

        /// <summary>
        /// Shared by both push methods. While one push is awaited, any further push call returns at
        /// once without navigating.
        /// </summary>
        private bool _canNavigate = true;

        public async Task NavigationPushModalAsync(Page page)
        {
            if (_canNavigate)
            {
                try
                {
                    _canNavigate = false;
                    await _navigation.PushModalAsync(page);
                }
                finally
                {
                    _canNavigate = true;
                }
            }
        }

        /// <summary>
        /// Pops are not guarded by _canNavigate.
        /// </summary>
        public async Task<Page> NavigationPopModalAsync()
        {
            return await _navigation.PopModalAsync();
        }

        public async Task NavigationPushAsync(Page page)
        {
            if (_canNavigate)
            {
                try
                {
                    _canNavigate = false;
                    await _navigation.PushAsync(page);
                }
                finally
                {
                    _canNavigate = true;
                }
            }
        }

        public async Task<Page> NavigationPopAsync()
        {
            return await _navigation.PopAsync();
        }

        /// <summary>
        /// The pop is marshalled to the main thread and not awaited, so the method returns before
        /// navigation finishes.
        /// </summary>
        public void NavigationPopToRootAsync()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _navigation.PopToRootAsync();
            });
        }

        public void SetNavigation(INavigation nav)
        {
            _navigation = nav;
        }

        private string _title = string.Empty;

        /// <summary>
        /// The extra "NotInitVM" notification is raised on every set, even when SetProperty finds
        /// the value unchanged.
        /// </summary>
        public bool InitVM
        {
            get => _initVM;
            private set
            {
                SetProperty(ref _initVM, value);
                OnPropertyChanged("NotInitVM");
            }
        }

        public string ProgressText
        {
            get
            {
                // Null, empty or whitespace text reads back as the PleaseWait resource, so after
                // CloseProgressDialog the getter returns that resource text, not an empty string.
                if (!String.IsNullOrWhiteSpace(_progressText))
                {
                    return _progressText;
                }

                return GlobalResource.PleaseWait;
            }
            set => SetProperty(ref _progressText, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                SetProperty(ref _isBusy, value);
                // Raised on every set, so bindings to IsNoBusy refresh together with IsBusy.
                OnPropertyChanged("IsNoBusy");
            }
        }

        public bool IsNoBusy => !IsBusy;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Subclasses return help data to enable the intro. The default null makes
        /// HandleContextHelpStart do nothing.
        /// </summary>
        protected virtual ContextHelpArgs GetContextHelpData()
        {
            return null;
        }

        public void HandleContextHelpStart()
        {
            var data = GetContextHelpData();

            if (data != null)
            {
                var paramMng = AFContainer.ParamManager;

                // The stored flag makes the intro show only the first time for each PageShowHelp
                // key. The flag is saved before the push, so the intro counts as shown even if the
                // push is dropped by the navigation guard. The push is not awaited.
                if (!paramMng.GetParamBool(data.PageShowHelp))
                {
                    var appIntro = LANDAVIKAppIntro.CreateAnimatedSampleAppIntro(data.PagesDefinition);

                    paramMng.SetParamBool(data.PageShowHelp, true);
                    NavigationPushModalAsync(appIntro);
                }
            }
        }

		#region INotifyPropertyChanged Implementation

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			// Copying the handler to a local first means an unsubscribe between the null check and
			// the call cannot leave a null delegate to invoke.
			var changed = PropertyChanged;
			if (changed == null)
				return;

			changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Returns false and raises no event when the default equality comparer finds the values
		/// equal. On a change, onChanged runs before PropertyChanged is raised.
		/// </summary>
		protected bool SetProperty<T>(ref T backingStore, T value,
			[CallerMemberName] string propertyName = "",
			Action onChanged = null)
		{
			if (EqualityComparer<T>.Default.Equals(backingStore, value))
				return false;

			backingStore = value;
			onChanged?.Invoke();

			OnPropertyChanged(propertyName);
			return true;
		}

		#endregion

        #region Show Message

        /// <summary>
        /// Collects one line per exception down the InnerException chain. An outer "A" wrapping an
        /// inner "B" gives "A" and "B" on separate lines, each ended by a newline.
        /// </summary>
        protected string GetExceptionMessage(Exception ex)
        {
            var sb = new StringBuilder();

            sb.AppendLine(ex.Message);
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
                sb.AppendLine(ex.Message);
            }

            return sb.ToString();
        }

        protected void ShowException(Exception ex)
        {
            // Wait blocks the caller until the popup task completes. In BindVM that caller is the
            // background task, so InitVM is set only after this returns.
            AFContainer.PopupService.ShowInformation(GlobalResource.Error, GetExceptionMessage(ex), GlobalResource.Close).Wait();
        }

        #endregion

    }
}
