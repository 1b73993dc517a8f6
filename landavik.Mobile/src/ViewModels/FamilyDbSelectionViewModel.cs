/*
 * Lets the user pick, add and delete cloud family databases. ReloadDataTask loads the full list
 * into familyDbsAll on a worker thread. FilterChanged turns that list, filtered by name and
 * sorted, into the tree items in EntitiesList4Tree and tracks the active one in ActiveDb.
 * CheckFamilyDb marks only the database with the given Id as active and reapplies the stored
 * filter. SaveData then passes the list to the parameter manager and, for nSynch 0, reinitialises
 * local data. Adding and deleting both end with CheckFamilyDb followed by saving or storing the
 * list, so familyDbsAll and _filterTxt are the state that every step shares.
 */
using landavik.Common;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Managers.UsersApiManager;
using landavik.Common.Models;
using landavik.Common.Resources;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Models;
using landavik.Mobile.ViewControls;
using evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Repository.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using CommonResources = landavik.Common.Resources.CommonResources;

namespace landavik.Mobile.ViewModels
{
    /// <summary>
    /// Kontrloer wyboru rodziny bazodanowej
    /// </summary>
    public class FamilyDbSelectionViewModel : BaseViewModel
    {
        readonly IParamManager paramManager;
        readonly IUsersApiManager usersApiManager;

        public List<FamilyDbItem> EntitiesList4Tree { get; set; }


        /// <summary>
        /// FilterChanged sets this to the last active item in the filtered list; it keeps its
        /// previous value when the filter hides the active database.
        /// </summary>
        public FamilyDbInfo ActiveDb;

        /// <summary>
        /// Tree control assigned from outside; DeleteDatabaseDb scrolls it to ActiveDb only when it
        /// is set.
        /// </summary>
        public LANDAVIKTreeView pagecList;

        /// <summary>
        /// Unfiltered list from the cloud; it is null until ReloadDataTask has run, so
        /// FilterChanged, CheckFamilyDb and AddDatabase need the reload to have run first.
        /// </summary>
        List<FamilyDbInfo> familyDbsAll;

        public FamilyDbSelectionViewModel() : base()
        {
            paramManager = AFContainer.ParamManager;
            usersApiManager = AFContainer.UsersApiManager;
        }

        protected override void InitializeData(InitParamBundle parameters = null)
        {
            base.InitializeData(parameters);
        }

        /// <summary>
        /// Metoda odswieżania danych
        /// </summary>
        /// <returns></returns>
        protected override Task ReloadDataTask()
        {
            return Task.Run(() =>
            {
                try
                {
                    // Waits for the cloud list inside Task.Run, so the wait stays off the UI
                    // thread. The empty filter that follows shows the whole list and resets
                    // _filterTxt.
                    familyDbsAll = usersApiManager.GetCloudFamilyDbList(false).Result;

                    FilterChanged(string.Empty);
                }
                catch (Exception ex)
                {
                    // The error is logged and rethrown, so the returned task faults for its
                    // caller.
                    Common.Logging.LogErrorManager.LogError(ex, "FamilyDbsViewModel", "InitializeFamilyDbsList");
                    throw ex;
                }

            });
        }



        public ICommand OnFilterChanged
        {
            get
            {
                if (onFilterChanged == null)
                {
                    // Non-string parameters are ignored, so a null parameter leaves the list
                    // unchanged.
                    onFilterChanged = new Command((p) =>
                    {
                        if (p is string txt)
                        {
                            FilterChanged(txt);
                        }
                    });
                }
                return onFilterChanged;
            }
        }
        ICommand onFilterChanged;


        public void FilterChanged(string filterTxt)
        {
            IEnumerable<FamilyDbInfo> listFiltered;
            // Null or empty text shows all databases. Otherwise matching is case-insensitive
            // because both sides are upper-cased; for example, "ho" matches "Home".
            if (string.IsNullOrEmpty(filterTxt))
            {
                listFiltered = familyDbsAll;
            }
            else
            {
                var filterTxtUpper = filterTxt.ToUpper();
                listFiltered = familyDbsAll.Where(p => p.Name.ToUpper().Contains(filterTxtUpper));
            }

            var listtmp = new List<FamilyDbItem>();
            foreach (var itm in listFiltered.OrderBy(s=>s.Name))
            {
                // Every item is shown at Level1 and marked deletable; DeleteFamilyDatabase decides
                // separately whether deletion may go ahead.
                var grp = new FamilyDbItem() { Id = itm.Id, Active = itm.Active, Name = itm.Name, CanDelete=true, Level = Common.Models.TreeLevel.Level1 };

                listtmp.Add(grp);

                if(grp.Active) 
                    ActiveDb = grp;
            }

            // The whole list is replaced and announced through a property change, because a List
            // raises no change events of its own.
            EntitiesList4Tree = new List<FamilyDbItem>(listtmp);

            OnPropertyChanged(nameof(EntitiesList4Tree));
            // Stored so that CheckFamilyDb can reapply the filter and AddDatabase can prefill its
            // prompt.
            _filterTxt = filterTxt;
        }


        /// <summary>
        /// Ids are compared, so the argument does not need to be an element of familyDbsAll. The
        /// rebuilt list holds FamilyDbItem copies of each entry.
        /// </summary>
        public void CheckFamilyDb(FamilyDbInfo checkedFamilyDb)
        {   
            var TmpfamilyDbs = new List<FamilyDbInfo>();
            foreach (var p in familyDbsAll)
            {
                // The original objects receive the flag as well before they are copied.
                p.Active = p.Id == checkedFamilyDb.Id;
                var fitm = new FamilyDbItem() { Id = p.Id, Active = p.Active, Name = p.Name };
                TmpfamilyDbs.Add(fitm);
            }
            familyDbsAll = TmpfamilyDbs;

            FilterChanged(_filterTxt);
            OnPropertyChanged(nameof(EntitiesList4Tree));
        }

        string _filterTxt = string.Empty;


        /// <summary>
        /// Stores the list with its active flags and resets parameters. Only with nSynch 0, the
        /// default, does it reinitialise the database, refresh the notification registration for
        /// the current user Id and update user info. IsBusy is cleared in finally, so a failure
        /// still ends the progress display.
        /// </summary>
        public async Task SaveData(int nSynch = 0)
        {
            try
            {
                ProgressText = AppResources.ConfiguringDatabase;
                IsBusy = true;

                paramManager.SetCurrentFamilyDbList(familyDbsAll);
                paramManager.ResetParam();

                if (nSynch == 0)
                {

                    // nSynch is 0 on this branch, so the second argument is always true here.
                    await AFContainer.DataBaseManager.InitData(paramManager, (nSynch == 0)).ConfigureAwait(true);

                    Guid userId = paramManager.GetParamGuid(eParam.IdUser);
                    // The registration refresh runs on a worker thread and is awaited before user
                    // info is updated.
                    await Task.Run(() =>
                        {
                            AFContainer.NotificationHubService.RefreshRegistration(userId);
                        });

                    usersApiManager.UpdateUserInfo(true);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Initialises local data only when the database is empty; otherwise it only toggles the
        /// busy state.
        /// </summary>
        public async Task InitEmptyData()
        {
            try
            {
                ProgressText = AppResources.ConfiguringDatabase;
                IsBusy = true;

                IDataBaseManager dataBaseManager = AFContainer.DataBaseManager;

                if (dataBaseManager.IsEmptyDb())
                {
                    await dataBaseManager.InitData(paramManager,true).ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsBusy = false;
            }
        }

        #region Commands

        public ICommand AddEntityCommand
        {
            get
            {
                if (_addEntityCommand == null)
                {
                    _addEntityCommand = new Command(async () =>
                    {
                        await AddDatabase().ConfigureAwait(true);
                    });
                }
                return _addEntityCommand;
            }
        }
        ICommand _addEntityCommand;


        /// <summary>
        /// Keeps prompting for a name until the user cancels or a valid name is saved. Empty names
        /// and names that match an existing one case-insensitively show a message and prompt again.
        /// A valid name is added, made the only active database and saved; then the modal page
        /// closes and a change message is sent.
        /// </summary>
        private async Task AddDatabase()
        {
            var page = Xamarin.Forms.Application.Current.MainPage;
            
            string dbName = _filterTxt;
            while (dbName != null)
            {

                // The prompt accepts at most 50 characters, and the previous entry is passed back
                // as the initial value so the user can correct it. Cancel returns null, which ends
                // the loop.
                if ((dbName = await page.DisplayPromptAsync("Fin4Family", AppResources.EnterNameNewDatabase, AppResources.OKText, landavik.Common.Resources.CommonResources.Cancel, null, 50, null, dbName).ConfigureAwait(true)) != null)
                {
                    if (string.IsNullOrWhiteSpace(dbName))
                    {                        
                        await AFContainer.PopupService.ShowInformation("Fin4Family", CommonResources.Error_EmptyName,string.Empty).ConfigureAwait(true);
                    }
                    else if (familyDbsAll.Any(x => x.Name.ToUpper() == dbName.ToUpper()))
                    {                        
                        await AFContainer.PopupService.ShowInformation("Fin4Family", string.Format(AppResources.ERR_NameDatabaseExist, dbName), string.Empty).ConfigureAwait(true);
                    }
                    else
                    {
                        // Active is set here provisionally; CheckFamilyDb then makes it the only
                        // active entry.
                        FamilyDbInfo item = new FamilyDbInfo() { Id = Guid.NewGuid(), Name = dbName, Active = true };
                        familyDbsAll.Add(item);
                        CheckFamilyDb(item);

                        await SaveData(0).ConfigureAwait(true);

                        // ConfigureAwait(false) lets the message send run on a thread-pool thread
                        // rather than the UI thread.
                        await NavigationPopModalAsync().ConfigureAwait(false);

                        MessagingCenter.Send<object>(this, LANDAVIKMessages.msgFamilyDbChanged);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Usuwanie rodziny bazodanowej
        /// Sprawdzenie czy jest mozliwe,
        /// Aktualizacja listy dostepnych
        /// Ustawienie aktywnej rodziny bazodanowej na chmurze        
        /// </summary>
        /// <param name="db"></param>
        public void DeleteFamilyDatabase(FamilyDbInfo db)
        {
            // walidacja
            if (familyDbsAll.Count > 1)
            {
                // Two confirmations are required: the second dialog appears only after "yes" on
                // the first, and deletion runs only after "yes" on the second. With a single
                // database left, only an information popup is shown.
                landavik.Common.AFContainer.PopupService.Show("Fin4Family", $"Czy na pewno chcesz usunąć bazę '{db.Name}'?", "Tak", () =>
                {
                    landavik.Common.AFContainer.PopupService.Show("Fin4Family", $"Czy na pewno chcesz usunąć bazę '{db.Name}'? Nie będziesz miał już do niej dostępu.", "Tak", async () =>
                    {
                        await DeleteDatabaseDb(db).ConfigureAwait(false);
                    }, "Nie");
                }, "Nie");
            }
            else
                landavik.Common.AFContainer.PopupService.ShowInformation("Uwaga", "Nie można usunąć jedynej bazy danych.", string.Empty);
        }

        /// <summary>
        /// Usuwanie DB
        /// </summary>
        /// <param name="db"></param>
        private async Task DeleteDatabaseDb(FamilyDbInfo db)
        {
            // próba skasowania
            if (await usersApiManager.DeleteDatabase(db.Id).ConfigureAwait(true))
            {
                // bieżąca DB
                bool bActiveSrcDb = false;
                // nextDb starts as the active database. If that is the one being deleted, the
                // neighbour above it in the displayed tree is chosen instead, or the one below
                // when it is first.
                var nextDb = familyDbsAll.FirstOrDefault(x => x.Active);

                if (nextDb != null && nextDb.Id == db.Id)
                {
                    int idx = EntitiesList4Tree.FindIndex(x => x.Id == db.Id);

                    // For example, deleting the active item at tree index 2 activates index 1;
                    // deleting it at index 0 with three visible items also activates index 1.
                    if (idx > 0)
                    {
                        nextDb = familyDbsAll.FirstOrDefault(x => x.Id == EntitiesList4Tree[idx - 1].Id);
                        bActiveSrcDb = true;
                    }
                    else if (idx == 0 && EntitiesList4Tree.Count > 1)
                    {
                        nextDb = familyDbsAll.FirstOrDefault(x => x.Id == EntitiesList4Tree[1].Id);
                        bActiveSrcDb = true;
                    }
                    else
                        nextDb = null;
                }
                // Fallback when no neighbour was found, for example when there is no active item
                // or the active item is filtered out. It takes the first database in the full
                // list, or the second when the first is the one being deleted.
                if (nextDb == null)
                {
                    if (familyDbsAll[0].Id != db.Id)
                        nextDb = familyDbsAll[0];
                    else
                        nextDb = familyDbsAll[1];

                    bActiveSrcDb = true;
                }

                // usuwanie pozycji
                int nSel = familyDbsAll.FindIndex(x => x.Id == db.Id);
                // Removed only after the successor is picked, so the index-based fallback above
                // still sees the deleted entry.
                familyDbsAll.RemoveAt(nSel);

                // Rebuilds the list and the tree with nextDb active, which also refreshes ActiveDb
                // for the scroll below.
                CheckFamilyDb(nextDb);

                // edycja nowej aktywnej rodziny bazodanowej
                if (bActiveSrcDb)
                {
                    // A change of active database needs full reinitialisation; otherwise the
                    // shortened list is only stored.
                    await SaveData(0).ConfigureAwait(true);
                }
                else
                    paramManager.SetCurrentFamilyDbList(familyDbsAll);

                // Scrolls to the active database when the tree control is set.
                pagecList?.ScrollTo(ActiveDb);
            }
        }

        #endregion
    }
}
