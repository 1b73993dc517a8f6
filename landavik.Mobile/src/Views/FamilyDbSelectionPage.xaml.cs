/*
 * A Xamarin.Forms page where the user picks the active family database from a list, deletes
 * entries and saves the choice. The constructor ties the view model to the list control and turns
 * on first-setup mode when the "StartParam" value is "NewInit". On appearing, the view model
 * reloads, the list scrolls to the active database, and in first-setup mode an information popup
 * is shown and a lone database is saved automatically. Saving asks how to fill an empty database,
 * stores the choice, closes the modal page and broadcasts messages so other parts can react.
 */
using landavik.Common;
using landavik.Common.ViewControls;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Common.Views;
using landavik.Mobile.ViewModels;
using evsaNor.Repository.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FamilyDbSelectionPage : LANDAVIKContentPageBase
    {
        private readonly FamilyDbSelectionViewModel _vm;
        /// <summary>
        /// Set only in the constructor, when the start parameter is "NewInit"; it enables the popup
        /// and auto-save on appearing and hides Cancel in the empty-database sheet when only one
        /// database exists.
        /// </summary>
        private readonly bool bInitDb = false;

        #region Constructor


        public FamilyDbSelectionPage(InitParamBundle parameters = null)
        {
            InitializeComponent();
            _vm = BaseViewModel.CreateBaseViewModel<FamilyDbSelectionViewModel>(this, parameters);
            _vm.pagecList = cList;
            string strMode;
            if (parameters != null && parameters.TryGetString("StartParam", out strMode))
            {
                if (strMode == "NewInit")
                {
                    bInitDb = true;
                }
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _vm.ReloadData();
            // Runs after the reload completes, so it scrolls within the refreshed list.
            cList.ScrollTo(_vm.ActiveDb);
            if (bInitDb)
            {
                string strMessage = string.Format(AppResources.AfterInstalOldAccontMsg, AFContainer.ParamManager.CurrentUserLogin);
                await AFContainer.PopupService.ShowInformation("", strMessage, Common.Resources.CommonResources.OKText);

                // With exactly one database there is nothing to choose, so the selection is saved
                // without waiting for the user.
                if (_vm.EntitiesList4Tree.Count == 1)
                {
                    await SaveSelectedDB();
                }
            }            

        }


        #endregion

        private void ListFamilyDb_ItemTapped(object sender, EventArgs e)
        {
            var ev = e as TappedEventArgs;
            FamilyDbInfo fdbInfo = ev.Parameter as FamilyDbInfo;
            if (fdbInfo != null)
            {
                _vm.CheckFamilyDb(fdbInfo);
                cList.ScrollTo(_vm.ActiveDb);
            }

        }

        private async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            await SaveSelectedDB();
        }

        async Task SaveSelectedDB()
        {
            var dbManager = AFContainer.DataBaseManager;

            var activeDb = _vm.EntitiesList4Tree.FirstOrDefault(x => x.Active);
            // 1 means download from the portal and 2 from the computer; "initialize locally" or
            // any other answer leaves it at 0.
            int nSynch = 0; // no Synchronization
            
            if (activeDb != null && dbManager.IsEmptyDb(activeDb.Id))
            {
                List<string> actions = new List<string>();
                actions.Add(Common.Resources.CommonResources.SyncDownloadDataFromPortal);
                actions.Add(Common.Resources.CommonResources.SyncDownloadDataFromComputer);
                actions.Add(Common.Resources.CommonResources.SyncInitializeLocally);

                // A null cancel text gives a sheet without a Cancel button, so first setup with a
                // single database offers only the three actions.
                var action = await DisplayActionSheet(
                    Common.Resources.CommonResources.DatabaseIsEmpty,
                    bInitDb && _vm.EntitiesList4Tree.Count==1? 
                null: Common.Resources.CommonResources.Cancel, default, actions.ToArray());

                // Returns before anything is saved, so the page stays open and no messages are
                // sent.
                if (action == Common.Resources.CommonResources.Cancel)
                    return;
            
                if (action == Common.Resources.CommonResources.SyncDownloadDataFromPortal)
                    nSynch = 1;
                else
                if (action == Common.Resources.CommonResources.SyncDownloadDataFromComputer)
                    nSynch = 2;

            }

            await _vm.SaveData(nSynch);
            await _vm.NavigationPopModalAsync();

            MessagingCenter.Send<object>(this, LANDAVIKMessages.msgFamilyDbChanged);

            if (nSynch != 0)
            {
                // The mode is passed as the message sender, so receivers read it from there, e.g.
                // 2 after choosing download from computer.
                MessagingCenter.Send<object>(nSynch, LANDAVIKMessages.msgMakeSynchronization); // start synchronization
            }
        }

        /// <summary>
        /// The "No" answer fills empty data and closes the page without saving a selection or
        /// sending any message.
        /// </summary>
        private async void YesNoViewPartial_OnNoClick(object sender, EventArgs e)
        {
            await _vm.InitEmptyData();
            await _vm.NavigationPopModalAsync();
        }

        private void DeleteItem_Clicked(object sender, Xamarin.Forms.TappedEventArgs e)
        {
            var fdbInfo = e.Parameter as FamilyDbInfo;
            if (fdbInfo != null)
            {
                _vm.DeleteFamilyDatabase(fdbInfo);
            }
        }
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Parent becomes null when the page is removed, and the view model's message
            // subscriptions are dropped then.
            if (Parent == null)
            {
                _vm.UnsubscribeMsg();
            }
        }
    }
}
