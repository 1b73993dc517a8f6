/*
 * Builds and maintains the side menu. The parent items depend on whether a login is active and on
 * three parameters: PC sync, cloud sync and contractor visibility. Child items are kept apart in
 * _childAll and are moved into a group only when it is expanded. Messages for login, parameter
 * changes, failed login data, theme changes and family database changes re-read the state and
 * rebuild the menu. Logging out clears user data, unregisters notifications and returns to the
 * login page.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.ParamRepository;
using landavik.Common;
using landavik.Common.Logging;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Resources;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Models;
using landavik.Mobile.Services;
using landavik.Mobile.Views;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    public class MenuPageViewModel : BaseViewModel
    {
        private MainPage RootPage => Application.Current.MainPage as MainPage;
        public ObservableCollection<LANDAVIKParentMenuItem> MenuList { get; set; }

        IParamManager _paramManager;

        private bool _syncPC;
        private bool _syncCloud;
        private bool _contractorVisible;

        /// <summary>
        /// Full parent and child sets from the last LoadMenu. Children are linked to their group by
        /// ParentId, and GroupMenuTap uses that link to fill or clear a group.
        /// </summary>
        private List<LANDAVIKParentMenuItem> _parentAll;
        private List<LANDAVIKMenuItem> _childAll;

        public MenuPageViewModel() : base()
        {
        }

        public override void InitializeViewModel(InitParamBundle parameters)
        {
            base.InitializeViewModel(null);

            _paramManager = AFContainer.ParamManager;
            ReadParams();
            LoadMenu();
        }

        /// <summary>
        /// Any failure while reading is swallowed, so the sync and contractor flags keep their
        /// previous values, which are false on first use.
        /// </summary>
        private void ReadParams()
        {
            try
            {
                _syncPC = _paramManager.GetParamBool(eParam.SyncComputer);
                _syncCloud = _paramManager.GetParamBool(eParam.SyncCloud);
                _contractorVisible = _paramManager.GetParamBool(eParam.ContractorAvailable);
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// Logged in, the order is Summary, Operations, Accounts, Reports, Sync (only if at least
        /// one sync option is on), More, Help and Logout. Logged out, only Help is shown. Each call
        /// replaces MenuList with fresh parent items that hold no children.
        /// </summary>
        public void LoadMenu()
        {
            var loginActive = _paramManager.IsActiveLogin();
            _parentAll = new List<LANDAVIKParentMenuItem>();
            _childAll = new List<LANDAVIKMenuItem>();

            if (loginActive)
            {
                _parentAll.Add(new LANDAVIKParentMenuItem(new LANDAVIKMenuItem { Id = MenuItemType.Summary, Name = AppResources.Summary, ImageName = "Summary" }));
                _parentAll.Add(new LANDAVIKParentMenuItem(new LANDAVIKMenuItem { Id = MenuItemType.Home, Name = AppResources.Operations, ImageName = "Transactions" }));
                _parentAll.Add(new LANDAVIKParentMenuItem(new LANDAVIKMenuItem { Id = MenuItemType.Accounts, Name = AppResources.AccountsTitle, ImageName = "Accounts" }));
                _parentAll.Add(new LANDAVIKParentMenuItem(new LANDAVIKMenuItem { Id = MenuItemType.Reports, Name = AppResources.Reports, ImageName = "Reports" }));
                var syncMenu = GetSyncMenu();
                if (syncMenu.Count > 0)
                {
                    _parentAll.Add(new LANDAVIKParentMenuItem(new LANDAVIKMenuItem { Id = MenuItemType.Sync, Name = CommonResources.DataSync, ImageName = "Synchronization" }));
                    foreach (var item in syncMenu)
                    {
                        _childAll.Add(item);
                    }
                }
                _parentAll.Add(new LANDAVIKParentMenuItem(new LANDAVIKMenuItem { Id = MenuItemType.More, Name = AppResources.MenuMore, ImageName = "More" }));
                _childAll.Add(new LANDAVIKMenuItem { Id = MenuItemType.SubCategories, Name = AppResources.Categories, ImageName = "Categories", ParentId = MenuItemType.More });
                if (_contractorVisible)
                {
                    _childAll.Add(new LANDAVIKMenuItem { Id = MenuItemType.Contractors, Name = AppResources.Contractors, ImageName = "Kontrahent", ParentId = MenuItemType.More });
                }
                _childAll.Add(new LANDAVIKMenuItem { Id = MenuItemType.Markers, Name = AppResources.Markers, ImageName = "Markers", ParentId = MenuItemType.More });
                _childAll.Add(new LANDAVIKMenuItem { Id = MenuItemType.Settings, Name = AppResources.Settings, ImageName = "Settings", ParentId = MenuItemType.More });
            }

            _parentAll.Add(new LANDAVIKParentMenuItem(new LANDAVIKMenuItem { Id = MenuItemType.About, Name = AppResources.Help, ImageName = "Help" }));
            if (loginActive)
            {
                _parentAll.Add(new LANDAVIKParentMenuItem(new LANDAVIKMenuItem { Id = MenuItemType.Logout, Name = AppResources.Logout, ImageName = "Logout" }));
            }

            // A new collection is assigned, not the old one changed, so the explicit property
            // change is needed for the view to rebind.
            MenuList = new ObservableCollection<LANDAVIKParentMenuItem>(_parentAll);

            OnPropertyChanged(nameof(MenuList));
        }

        /// <summary>
        /// Returns zero, one or two entries, one per enabled sync flag. Zero entries means LoadMenu
        /// leaves out the Sync group.
        /// </summary>
        private List<LANDAVIKMenuItem> GetSyncMenu()
        {
            var menuList = new List<LANDAVIKMenuItem>();
            if (_syncPC)
            {
                menuList.Add(new LANDAVIKMenuItem { Id = MenuItemType.SyncComp, Name = AppResources.WithPC, ImageName = "SyncComputer", ParentId = MenuItemType.Sync });
            }
            if (_syncCloud)
            {
                menuList.Add(new LANDAVIKMenuItem { Id = MenuItemType.SyncCloud, Name = AppResources.WithCloud, ImageName = "SyncCloud", ParentId = MenuItemType.Sync });
            }

            return menuList;
        }

        private void AddChildren(LANDAVIKParentMenuItem parent)
        {
            var children = _childAll.Where(x => x.ParentId == parent.ParentItem.Id);

            foreach (var child in children)
            {
                parent.Add(child);
            }

            // Marks the group expanded only when it actually received children.
            parent.Expanded = children.Count() > 0;
        }

        /// <summary>
        /// A tap on a group that has children toggles it, adding or clearing those children. A tap
        /// on a group with no children navigates like a plain item.
        /// </summary>
        public void GroupMenuTap(LANDAVIKParentMenuItem parent)
        {
            var hasChildren = _childAll.Any(x => x.ParentId == parent.ParentItem.Id);
            if (hasChildren)
            {
                parent.Expanded = !parent.Expanded;

                if (parent.Expanded)
                {
                    AddChildren(parent);
                }
                else
                {
                    parent.Clear();
                }

                OnPropertyChanged(nameof(MenuList));
            }
            else
            {
                HandleMenu(parent.ParentItem);
            }
        }

        public async void HandleMenu(LANDAVIKMenuItem menuItem)
        {
            if (menuItem.Id == MenuItemType.Logout)
            {
                await Logout();
            }
            else
            {
                await RootPage.NavigateFromMenu(menuItem.Id, true);
            }
        }

        /// <summary>
        /// The finally block always rebuilds the menu, which now reflects the cleared login, and
        /// goes to the login page. This happens even if clearing fails; that exception still
        /// propagates.
        /// </summary>
        public async Task Logout()
        {
            try
            {
                await Task.Run(() =>
                {
                    _paramManager.ClearUserData();
                    // An empty Guid is passed for the notification hub registration in place of a
                    // user id.
                    AFContainer.NotificationHubService.RefreshRegistration(System.Guid.Empty);
                });
            }
            finally
            {
                LoadMenu();
                await RootPage.NavigateFromMenu(MenuItemType.Login, false);
            }
        }

        #region Subscribe to messages, events
        public override void SubscribeMsg()
        {
            base.SubscribeMsg();

            Xamarin.Forms.MessagingCenter.Subscribe<string>(this, LANDAVIKMessages.msgUserLoggedIn, OnUserLoggedIn);
            Xamarin.Forms.MessagingCenter.Subscribe<ParamEntity>(this, LANDAVIKCommonMessages.msgParamChanged, OnParamChanged);
            Xamarin.Forms.MessagingCenter.Subscribe<Common.Managers.BaseManagers.WebApiManager>(this, LANDAVIKCommonMessages.msgLoginDataFailed, OnLoginDataFailed);
            Xamarin.Forms.MessagingCenter.Subscribe<Application, OSAppTheme>(this, LANDAVIKCommonMessages.msgThemeChanged, OnThemeChanged);
            Xamarin.Forms.MessagingCenter.Subscribe<object>(this, LANDAVIKMessages.msgFamilyDbChanged, OnFamilyDbChanged);
        }

        /// <summary>
        /// Each Unsubscribe must use the same message and type arguments as the matching Subscribe,
        /// or the handler stays registered.
        /// </summary>
        public override void UnsubscribeMsg()
        {
            base.UnsubscribeMsg();

            Xamarin.Forms.MessagingCenter.Unsubscribe<string>(this, LANDAVIKMessages.msgUserLoggedIn);
            Xamarin.Forms.MessagingCenter.Unsubscribe<ParamEntity>(this, LANDAVIKCommonMessages.msgParamChanged);
            Xamarin.Forms.MessagingCenter.Unsubscribe<Common.Managers.BaseManagers.WebApiManager>(this, LANDAVIKCommonMessages.msgLoginDataFailed);
            Xamarin.Forms.MessagingCenter.Unsubscribe<Application, OSAppTheme>(this, LANDAVIKCommonMessages.msgThemeChanged);
            Xamarin.Forms.MessagingCenter.Unsubscribe<object>(this, LANDAVIKMessages.msgFamilyDbChanged);
        }

        private void OnParamChanged(ParamEntity param)
        {
            // A ValByte of 1 means enabled. Any other parameter is ignored and leaves the menu as
            // it is.
            switch (param.Param)
            {
                case (int)eParam.ContractorAvailable:
                    _contractorVisible = param.ValByte == 1;
                    LoadMenu();
                    break;
                case (int)eParam.SyncComputer:
                    _syncPC = param.ValByte == 1;
                    LoadMenu();
                    break;
                case (int)eParam.SyncCloud:
                    _syncCloud = param.ValByte == 1;
                    LoadMenu();
                    break;
            }
        }

        private void OnUserLoggedIn(string databaseParam)
        {
            try
            {
                LoadMenu();
                RootPage.SetAfterLoginView(databaseParam);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        private void OnThemeChanged(Application sender, OSAppTheme _)
        {
            LoadMenu();
        }

        /// <summary>
        /// A change of family database can change the stored parameters, so they are re-read before
        /// the menu is rebuilt.
        /// </summary>
        private void OnFamilyDbChanged(object sender)
        {
            ReadParams();
            LoadMenu();
        }

        private void OnLoginDataFailed(Common.Managers.BaseManagers.WebApiManager userApiManager)
        {
            // The logout navigates and rebuilds the menu, so it is moved onto the main thread
            // whatever thread sent the message.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Logout();
            });
        }
        #endregion
    }
}
