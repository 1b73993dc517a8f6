/*
 * Hosts the app's master-detail shell: the constructor either shows a database-error popup that
 * exits the app, or subscribes to synchronization messages and, on the main thread, opens the
 * login page or initializes data and restores the saved startup view. NavigateFromMenu is the
 * entry point for menu choices; it runs a sync, swaps Detail to a cached or freshly built
 * NavigationPage, or pushes a secondary page onto the current Detail stack. The MenuPages cache
 * and _currentIdPage are shared state that decide whether a page is reused and whether a request
 * is ignored. OnMakeSynch reacts to broadcast sync requests, reinitializing data around the sync
 * or falling back to database selection on failure. The subscription made in the constructor is
 * removed when the page loses its parent.
 */
using landavik.Common;
using landavik.Common.Managers.SynchronizationManager;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.AppIntro;
using landavik.Mobile.Models;
using evsaNor.Repository.Repositories.ParamRepository;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Caches NavigationPage instances for Home, Accounts and Login only, so returning to them
        /// keeps their navigation stacks; Summary and Reports are rebuilt on each visit and never
        /// stored here.
        /// </summary>
        readonly Dictionary<MenuItemType, NavigationPage> MenuPages = new Dictionary<MenuItemType, NavigationPage>();
        /// <summary>
        /// Last menu item shown by a Detail swap; NavigateFromMenu skips any request equal to it.
        /// Sync items and secondary pages never update it.
        /// </summary>
        private MenuItemType _currentIdPage;

        public MainPage(Dictionary<string, object> startupArgs)
        {
            InitializeComponent();
            MasterBehavior = MasterBehavior.Default;

            // Only the presence of the "DbError" key matters; its value is not read.
            if (startupArgs != null && startupArgs.ContainsKey("DbError"))
            {
                // The popup's OK callback terminates the process, so this branch never subscribes
                // to messages or navigates.
                Task.Run(() =>
                {
                    AFContainer.PopupService.Show(AppResources.Error,
                        AppResources.ErrorDb, AppResources.OKText, () =>
                        {
                            System.Environment.Exit(0);
                        });

                });
            }
            else
            {

                // Subscribed only when the database is usable; the matching Unsubscribe is in
                // OnParentSet.
                MessagingCenter.Subscribe<object>(this, LANDAVIKMessages.msgMakeSynchronization, OnMakeSynch);

                // Deferred to the main thread so navigation runs after construction finishes and
                // Detail can be replaced.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    bool bLogged = AFContainer.ParamManager.IsActiveLogin();
                    if (!bLogged)
                    {
                        NavigateFromMenu(MenuItemType.Login, false);
                    }
                    else
                    {
                        // Data is initialized with a null parameter manager here, unlike
                        // OnMakeSynch, and finishes before the startup view is chosen.
                        await AFContainer.DataBaseManager.InitData(null, true).ConfigureAwait(true);

                        await SetStartupView();
                    }
                });
            }
        }

        /// <summary>
        /// Parent becomes null when the page is removed, so the sync subscription is dropped then
        /// and no further messages reach this instance.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent == null)
            {
                MessagingCenter.Unsubscribe<object>(this, LANDAVIKMessages.msgMakeSynchronization);
            }
        }

        /// <summary>
        /// Maps the stored view name to a menu item, matching the names NavigateFromMenu saves:
        /// "Info" opens Summary, and an unknown, empty or missing value falls back to Home. bSave
        /// is false so restoring a view does not rewrite the stored value.
        /// </summary>
        public async Task SetStartupView()
        {
            string sViewToShow = AFContainer.ParamManager.GetParamString(eParam.PDB_ViewToShow);
            switch(sViewToShow)
            {
                case "Info":
                    await NavigateFromMenu(MenuItemType.Summary, false).ConfigureAwait(true);
                    break;
                case "Accounts":
                    await NavigateFromMenu(MenuItemType.Accounts, false).ConfigureAwait(true);
                    break;
                case "Reports":
                    await NavigateFromMenu(MenuItemType.Reports, false).ConfigureAwait(true);
                    break;
                default:
                    await NavigateFromMenu(MenuItemType.Home, false).ConfigureAwait(true);
                    break;
            }
        }

        public async Task SetAfterLoginView(string databaseParam)
        {
            try
            {
                //* Set Startup view depends on last user's action.
                await SetStartupView();

                var paramManager = AFContainer.ParamManager;

                bool bShowWizard = false;
                var sCurrAppVersion = paramManager.GetParamString(eParam.PDB_AppVersion);

                if (string.IsNullOrWhiteSpace(sCurrAppVersion))
                {
                    await this.ShowWizard(databaseParam);
                    bShowWizard = true;
                }
                else if (sCurrAppVersion != "2.0.0.0")
                {
                    //* Show only Update SlideView
                    await this.ShowUpdateInfo();
                    bShowWizard = true;
                }

                if (bShowWizard)
                {
                    paramManager.SetParamString(eParam.PDB_AppVersion, "2.0.0.0");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Pushes the intro onto the current Detail stack; for "OldAccount" the Closed callback is
        /// attached after the push, so database selection opens modally once the intro ends.
        /// </summary>
        private async Task ShowWizard(string databaseParam)
        {
            LANDAVIKAppIntroView appIntroView = LANDAVIKAppIntroView.CreateAnimatedSampleAppIntro();
            await Detail.Navigation.PushAsync(appIntroView);

            //* Show DbSelect after all AppIntroView pages if this is OldAccount
            if (databaseParam == "OldAccount")
            {
                appIntroView.Closed = async () =>
                {
                    await ShowDbSelect();
                };
            }
        }
        private async Task ShowDbSelect()
        {
            // Database selection starts with a StartParam/NewInit bundle here, while the sync
            // failure path in OnMakeSynch passes null.
            FamilyDbSelectionPage selectionPage = new FamilyDbSelectionPage(new InitParamBundle("StartParam", "NewInit"));
            await Navigation.PushModalAsync(selectionPage);
        }

        public async Task ShowUpdateInfo()
        {
            Page newPage = new UpdateSlideView("");
            await Navigation.PushModalAsync(newPage);
        }

        /// <summary>
        /// A request for the current item only closes the menu. Sync items run synchronization and
        /// broadcast a transaction-list refresh without touching Detail or _currentIdPage.
        /// Top-level items replace Detail and record _currentIdPage; bSave also persists the choice
        /// for the next launch. Remaining items are pushed onto the current Detail stack. Example:
        /// choosing Reports twice in a row builds one ReportsPage, and the second call just hides
        /// the menu.
        /// </summary>
        public async Task NavigateFromMenu(MenuItemType idPage, bool bSave = false)
        {
            if (this._currentIdPage != idPage)
            {
                //Handle Synchronize Item
                if (idPage == MenuItemType.SyncCloud || idPage == MenuItemType.SyncComp)
                {
                    // Awaited before the menu closes and the refresh message is sent, so listeners
                    // reload only after the sync completes.
                    await this.RunSynchronization(idPage).ConfigureAwait(true);

                    this.IsPresented = false;
                    MessagingCenter.Send<object>(this, LANDAVIKMessages.msgRefreshTransactionList);
                }
                else
                    // Handle Page navigation throw the navigation pages
                    if (idPage == MenuItemType.Accounts ||
                        idPage == MenuItemType.Summary ||
                        idPage == MenuItemType.Home ||
                        idPage == MenuItemType.Reports ||
                        idPage == MenuItemType.Login)

                {
                    NavigationPage newPage = null;
                    string savePage = string.Empty;
                    // Login is cached like Home and Accounts, but savePage stays empty for it, so
                    // it is never stored as the startup view.
                    if (idPage == MenuItemType.Accounts || idPage == MenuItemType.Home || idPage == MenuItemType.Login)
                    {
                        // Add new NavigationPage
                        if (!MenuPages.ContainsKey(idPage))
                        {
                            // Each cached page is built once, on its first visit; Home's
                            // transaction list is created with a null argument.
                            switch (idPage)
                            {
                                case MenuItemType.Home:
                                    MenuPages.Add(idPage, new NavigationPage(new TransactionsListPage(null)));
                                    break;
                                case MenuItemType.Accounts:
                                    MenuPages.Add(idPage, new NavigationPage(new AccountsPage()));
                                    break;
                                case MenuItemType.Login:
                                    MenuPages.Add(idPage, new NavigationPage(new LoginPage()));
                                    break;
                            }
                        }

                        // Go to NavigationPage
                        newPage = MenuPages[idPage];
                        if (idPage == MenuItemType.Home)
                            savePage = "Home";
                        else if (idPage == MenuItemType.Accounts)
                            savePage = "Accounts";
                    }
                    else
                    {
                        // All pages are pushed to top of stack Cleaning Navigation
                        switch (idPage)
                        {
                            // A new NavigationPage each time discards any pages pushed within the
                            // previous Summary or Reports instance.
                            case MenuItemType.Summary:
                                newPage = new NavigationPage(new SummaryPage());
                                savePage = "Info";
                                break;
                            case MenuItemType.Reports:
                                newPage = new NavigationPage(new ReportsPage());
                                savePage = "Reports";
                                break;
                        }
                    }

                    // The save runs as a background task that is not awaited, so navigation does
                    // not wait for the parameter write.
                    if (bSave && !string.IsNullOrEmpty(savePage))
                    {
                        Task.Run(() =>
                        {
                            AFContainer.ParamManager.SetParamString(eParam.PDB_ViewToShow, savePage);
                        });
                    }


                    // Comparing against Detail avoids reassigning a cached page that is already
                    // shown.
                    if (newPage != null && Detail != newPage)
                    {
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            this.Detail = newPage;
                        }).ConfigureAwait(true);

                        // Context help is started for the root page of the new NavigationPage.
                        CheckContextHelp(newPage.CurrentPage);

                        if (Device.RuntimePlatform == Device.Android)
                        {
                            // On Android only, a 100 ms pause follows the Detail swap before the
                            // menu is closed.
                            await Task.Delay(100).ConfigureAwait(true);
                        }
                    }

                    // Save new page
                    this._currentIdPage = idPage;
                }
                else
                {
                    // Handle Other page
                    // All pages are pushed to top of stack
                    Page newPage = null;
                    // Secondary pages are always new instances and leave _currentIdPage unchanged,
                    // so the same item can be opened repeatedly; menu items not listed here cause
                    // no navigation.
                    switch (idPage)
                    {
                        case MenuItemType.Settings:
                            newPage = new SettingsPage();
                            break;
                        case MenuItemType.About:
                            newPage = new AboutPage();
                            break;
                        case MenuItemType.SubCategories:
                            newPage = new SubCategoriesPage();
                            break;
                        case MenuItemType.Contractors:
                            newPage = new ContractorsPage();
                            break;
                        case MenuItemType.Markers:
                            newPage = new MarkersPage();
                            break;
                    }

                    if (newPage != null)
                    {
                        await this.Detail.Navigation.PushAsync(newPage).ConfigureAwait(true);
                        CheckContextHelp(newPage);
                    }
                }

                // The menu is closed on the main thread; nothing after this await needs the
                // original context.
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    this.IsPresented = false;
                }).ConfigureAwait(false);
            }
            else
            {
                this.IsPresented = false;
            }

        }

        /// <summary>
        /// Context help starts only when the page's BindingContext is a BaseViewModel; null pages
        /// and other binding contexts are ignored.
        /// </summary>
        private void CheckContextHelp(Page newPage)
        {
            if(newPage != null)
            {
                var oVM = newPage.BindingContext as BaseViewModel;
                if(oVM != null)
                {
                    oVM.HandleContextHelpStart();
                }
            }
        }

        /// <summary>
        /// SyncCloud selects the API manager and every other value, including SyncComp, selects the
        /// desktop manager; the boolean result comes straight from SynchronizeData.
        /// </summary>
        public async Task<bool> RunSynchronization(MenuItemType idPage)
        {
            SynchronizationBaseManager managerSynch;
            if (idPage == MenuItemType.SyncCloud)
            {
                managerSynch = new SynchronizationApiManager(false);
            }
            else
            {
                managerSynch = new SynchronizationDesktopManager();
            }

            return await managerSynch.SynchronizeData().ConfigureAwait(true);
        }

        /// <summary>
        /// Acts only on an int payload: 1 requests cloud synchronization and any other integer
        /// requests desktop synchronization; payloads of other types are ignored.
        /// </summary>
        private void OnMakeSynch(object oSynch)
        {
            try
            {
                if (oSynch is int)
                {
                    int nSynch = (int)oSynch;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var mgData = AFContainer.DataBaseManager;
                        var paramManager = AFContainer.ParamManager;
                        // Data is initialized with false before syncing and again with true after
                        // a successful sync.
                        await mgData.InitData(paramManager, false).ConfigureAwait(true);

                        bool bRet;
                        if (nSynch == 1)
                        {
                            bRet = await RunSynchronization(MenuItemType.SyncCloud).ConfigureAwait(true);
                        }
                        else
                        {
                            bRet = await RunSynchronization(MenuItemType.SyncComp).ConfigureAwait(true);
                        }

                        if (bRet)
                        {
                            await mgData.InitData(paramManager, true).ConfigureAwait(false);

                            // A successful sync broadcasts a family database change so subscribed
                            // views can reload.
                            MessagingCenter.Send<object>(this, LANDAVIKMessages.msgFamilyDbChanged);
                        }
                        else
                        {
                            // On failure the last-synchronized timestamp is reset to a fixed early
                            // value before the user is sent to choose an existing database.
                            paramManager.SetParamDateTime(eParam.PDB_LastSynchronized, new DateTime(1900, 1, 1));

                            // Switch to existing databases.
                            FamilyDbSelectionPage selectionPage = new FamilyDbSelectionPage(null);
                            // Unlike ShowDbSelect, the selection page here is pushed modally on
                            // the Detail page's navigation.
                            await Detail.Navigation.PushModalAsync(selectionPage).ConfigureAwait(false);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
