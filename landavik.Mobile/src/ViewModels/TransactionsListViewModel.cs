/*
 * Backs the transaction list screen. LoadData asks the transaction manager for transactions using
 * the stored period, view size, sort order and current filter, keeps the full result in
 * _transactionsAll, and exposes a search-filtered copy as Transactions for the tree control.
 * Messaging-center messages, the period command, filter changes and view-parameter changes all end
 * in ReloadData, and the ReloadDataTask override runs LoadData on a pool thread. Search text
 * filters only in memory over _transactionsAll, so it needs no reload. Deletes, edits and location
 * changes patch the in-memory lists directly, and LastEditTransaction records the item the list
 * should scroll back to.
 */
using landavik.Common;
using landavik.Common.Controls;
using landavik.Common.Managers;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Models;
using landavik.Common.Resources;
using landavik.Common.Services;
using landavik.Common.Tools;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Common.Views;
using landavik.Mobile.Models;
using landavik.Mobile.ViewControls;
using landavik.Mobile.Views;
using evsaNor.Repository;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Repository.Repositories.TransactionsRepository;
using evsaNor.Repository.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    public class TransactionsListViewModel : TransactionBaseViewModel
    {
        private readonly ITransactionManager _transactionManager;
        private readonly IParamManager _paramManager;

        /// <summary>
        /// Filter
        /// </summary>
        private TransactionFilterInfo filterInfo;
        /// <summary>
        /// Unfiltered result of the last LoadData. It is the source that search filtering reads and
        /// the list where items are found by Id. It stays null until the first load.
        /// </summary>
        private List<Transaction> _transactionsAll;
        /// <summary>
        /// View size chosen in the parameter list (0, 1 or 2). It is read from params in
        /// InitializeViewModel and saved back by ParamListChanged. It is also stamped on items in
        /// UpdateList.
        /// </summary>
        private int _tsize;
        /// <summary>
        /// Sort order (0 for latest first, 1 for oldest first, matching PrepareParamList). It is
        /// passed to GetTransactionsByView on every load.
        /// </summary>
        private int _tsort;

        /// <summary>
        /// Item the list should scroll to. DeleteTransaction sets it to the row above the deleted
        /// one, and UpdateList sets it to the added or edited row.
        /// </summary>
        public Transaction LastEditTransaction { get; set; }
        /// <summary>
        /// Set from outside. DeleteTransaction calls ScrollTo on it, so it must be assigned before
        /// any delete.
        /// </summary>
        public LANDAVIKTreeView ctrList;

        public TransactionsListViewModel()
        {
            _paramManager = AFContainer.ParamManager;
            _transactionManager = AFContainer.TransactionManager;

            filterInfo = new TransactionFilterInfo();
        }

        public override void InitializeViewModel(InitParamBundle parameters)
        {
            // When a "FilterInfo" entry of the right type is passed in, it replaces the current
            // filter, triggers a reload and opens the filter bar. Any other value is ignored.
            base.InitializeViewModel(parameters);

            // przypadek przy edycji grupy kont walutowych - po powrocie ustaw wybrany filtr
            if (parameters != null && parameters.TryGetValue("FilterInfo", out var temp))
            {
                var filterInfo = temp as TransactionFilterInfo;
                if (filterInfo != null)
                {
                    FilterChanged(filterInfo);
                    FilterVisible = true;
                }
            }

            // Size and sort are read after base initialisation, and PrepareParamList needs both to
            // tick the current choices.
            _tsize = _paramManager.GetParamInt(eParam.TRANSACTION_SIZE);
            _tsort = _paramManager.GetParamInt(eParam.TRANSACTION_SORT);
            PrepareParamList();
        }

        protected override void InitializeData(InitParamBundle parameters = null)
        {
            try
            {
                // The dialog is closed in finally, so a failing load does not leave it on screen.
                ShowProgressDialog(CommonResources.DataPreparation);
                base.InitializeData(parameters);

                LoadData();
            }
            finally
            {
                CloseProgressDialog();
            }
        }

        public override void SubscribeMsg()
        {
            base.SubscribeMsg();

            // Every data-change message except the appearing one reloads at once. The appearing
            // one only sets a flag that Appearing consumes.
            MessagingCenter.Subscribe<object>(this, LANDAVIKMessages.msgRefreshTransactionList, async sender =>
            {
                await ReloadData();
            });

            MessagingCenter.Subscribe<object>(this, LANDAVIKMessages.msgRefreshTransactionListAppering,
                (sender) =>
                {
                    // Only marks the list as stale. Nothing reloads until Appearing is called.
                    _bRefreshOnAppering = true;
                });

            // odświeżenie przez dane ze słownika - najszybsza metoda
            MessagingCenter.Subscribe<INamedEntity>(this, LANDAVIKMessages.msgDictionaryElemChanged, async sender =>
            {
                await ReloadData();
            });

            // odświeżenie danych przy zmianie lokalizacji - najszybszy sposób, chociaż nie idealny
            MessagingCenter.Subscribe<TransactionEntity>(this, LANDAVIKMessages.msgTransactionLocalizationChanged, (sender) =>
            {
                // A location change patches the matching in-memory item instead of running a full
                // reload.
                ReloadTransaction(sender);
            });

            MessagingCenter.Subscribe<object>(this, LANDAVIKMessages.msgFamilyDbChanged, async (sender) => await ReloadData());
        }

        public override void UnsubscribeMsg()
        {
            base.UnsubscribeMsg();

            // Removes the handlers registered in SubscribeMsg under the same sender types.
            MessagingCenter.Unsubscribe<object>(this, LANDAVIKMessages.msgRefreshTransactionList);
            MessagingCenter.Unsubscribe<INamedEntity>(this, LANDAVIKMessages.msgDictionaryElemChanged);
            MessagingCenter.Unsubscribe<TransactionEntity>(this, LANDAVIKMessages.msgTransactionLocalizationChanged);
            MessagingCenter.Unsubscribe<object>(this, LANDAVIKMessages.msgFamilyDbChanged);
        }

        // specjalnie do odświeżania - czasami w miejscu odświeżania nie mogę użyć await
        public void Appearing()
        {
            // Blocks the caller until the reload task completes. Callers that cannot await still
            // see fresh data when the method returns.
            if (_bRefreshOnAppering)
            {
                Task.Run(async () =>
                {
                    await ReloadData();
                }).Wait();
            }
        }

        protected override Task ReloadDataTask()
        {
            // Reloads run on a pool thread, so LoadData must not depend on running on the UI
            // thread.
            return Task.Run(() => LoadData());
        }

        private bool _bRefreshOnAppering;

        private void LoadData()
        {
            // Any reload closes the view-parameter list.
            ParamListVisible = false;

            // When no period is set, the criteria below fall back to a ten-year window centred on
            // today: five years back and five years ahead.
            var period = _paramManager.GetPeriodData();

            var primaryCurrencyCode = AFContainer.CurrencyManager.GetPrimaryCurrencyCode();

            bool useNominal = _paramManager.GetParamBool(eParam.TRANSACTION_SHOW_NOMINAL);
            bool useCategoryImages = _paramManager.GetParamBool(eParam.TRANSACTION_SHOW_CATEGORIES);
            
            // pobranie transakcji na podstawie filtrów
            _transactionsAll = _transactionManager.GetTransactionsByView(useCategoryImages,
                                                                            useNominal,
                                                                            primaryCurrencyCode,
                                                                            _tsize,
                                                                            _tsort,
                                                                            new GetTransactionsCriteria()
                                                                            {
                                                                                FilterInfo = filterInfo,
                                                                                DateFrom = period?.DateFrom ?? DateTime.Today.AddYears(-5),       // dla zestawień gdzie nie ma okresu przyjmowane są ogromne okresy
                                                                                DateTo = period?.DateTo ?? DateTime.Today.AddYears(5)
                                                                            });

            // Whitespace-only text goes to the else branch. FilterTransaction returns true for
            // every item in that case, so the result is the same full list.
            if (string.IsNullOrEmpty(SearchText))
            {
                Transactions = new ObservableCollection<Transaction>(_transactionsAll);
            }
            else
            {   // w przypadku posiadania fraz szukanych - wykonanie filtracji listy
                Transactions = new ObservableCollection<Transaction>(_transactionsAll.Where(p => FilterTransaction(p)));
            }
        }

        // filtracja wyświetlonej listy transakcji
        private bool FilterTransaction(Transaction transaction)
        {
            // The search is trimmed and compared in upper case, so it ignores case. For example, "
            // food " becomes "FOOD" and matches a contractor named "Food Store". An item passes as
            // soon as any checked field contains the text.
            if (string.IsNullOrWhiteSpace(SearchText)) return true;

            var searchUpper = SearchText.ToUpper().Trim();

            // Comments are checked only for null. The other fields also skip empty and whitespace
            // values.
            if (transaction.Comments != null && transaction.Comments.ToUpper().Contains(searchUpper)) return true;
            if (!string.IsNullOrWhiteSpace(transaction.ContractorName) && transaction.ContractorName.ToUpper().Contains(searchUpper)) return true;
            if (!string.IsNullOrWhiteSpace(transaction.AccountHasName) && transaction.AccountHasName.ToUpper().Contains(searchUpper)) return true;
            if (!string.IsNullOrWhiteSpace(transaction.AccountOwedName) && transaction.AccountOwedName.ToUpper().Contains(searchUpper)) return true;
            if (!string.IsNullOrWhiteSpace(transaction.CategoryName) && transaction.CategoryName.ToUpper().Contains(searchUpper)) return true;
            if (!string.IsNullOrWhiteSpace(transaction.SubCategoryName) && transaction.SubCategoryName.ToUpper().Contains(searchUpper)) return true;
            if (!string.IsNullOrWhiteSpace(transaction.MarkerNameList) && transaction.MarkerNameList.ToUpper().Contains(searchUpper)) return true;

            // grupy kont
            if (!string.IsNullOrWhiteSpace(transaction.AccountHasGroupName) && transaction.AccountHasGroupName.ToUpper().Contains(searchUpper)) return true;
            // Account-group names count as well, so searching a group name lists every transaction
            // on its accounts.
            if (!string.IsNullOrWhiteSpace(transaction.AccountOwedGroupName) && transaction.AccountOwedGroupName.ToUpper().Contains(searchUpper)) return true;

            // No field contains the search text.
            return false;
        }

        private void ReloadTransaction(TransactionEntity transLocalization)
        {
            // wyszukanie - zmiana miejsca dotyczy transakcji - na liście
            var trans = _transactionsAll.FirstOrDefault(x => x.Id == transLocalization.Id);
            // Transactions is built from the same objects as _transactionsAll, so updating the
            // entry here also changes the visible row. Ids not in the list are ignored.
            if (trans != null)
            {
                trans.Places = transLocalization.Places;
                trans.SelectedPlace = transLocalization.SelectedPlace;
            }
        }

        public async Task DeleteTransaction(Transaction record)
        {
            await Task.Run(async () =>
            {
                try
                {
                    // The row above the deleted one becomes the scroll target. Deleting the first
                    // row (index 0) gives -1, so LastEditTransaction keeps its previous value.
                    int pos = Transactions.IndexOf(record) - 1;
                    if (pos >= 0)
                    {
                        LastEditTransaction = Transactions[pos];
                    }

                    IsBusy = true;
                    ProgressText = AppResources.PleaseWait;

                    // The delete and the balance update run on the background task. Only the
                    // collection changes and the scroll below go to the main thread, because
                    // Transactions is bound to the UI.
                    _transactionManager.DeleteTransaction(record.Id);

                    TransactionInOutViewModel.UpdateBalances(null, record);

                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        // The item is removed from both lists so that a later search over
                        // _transactionsAll does not bring it back.
                        _transactionsAll.Remove(record);
                        Transactions.Remove(record);

                        // przewinięcie listy
                        ctrList.ScrollTo(LastEditTransaction);
                    });
                }
                catch (Exception e)
                {
                    // Errors are reported, not rethrown. IsBusy is cleared in finally in every
                    // case.
                    ShowException(e);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Replaces the filter and refreshes the filter icon state before starting the reload.
        /// </summary>
        public void FilterChanged(TransactionFilterInfo newFilter)
        {
            this.filterInfo = newFilter;
            OnPropertyChanged("FiltersState");      // ikona do filtrowania - status
            ReloadData();
        }

        public override void UpdateList(bool bAdd, Transaction trans)
        {
            // Added or edited items get the current view size and the top tree level, so they
            // render like loaded rows.
            trans.Tsize = _tsize;
            trans.Level = TreeLevel.Level1;

            if (bAdd)
            {
                // An added item can land anywhere under the current sort, so the whole list is
                // reloaded and the new row is then found by Id.
                LoadData();
                LastEditTransaction = Transactions.FirstOrDefault(x => x.Id == trans.Id);
            }
            else
            {
                // An edit copies the new values into the existing row. Assigning the same object
                // back to its index raises a replace notification, so the tree redraws that row.
                LastEditTransaction = Transactions.FirstOrDefault(x => x.Id == trans.Id);
                if (LastEditTransaction != null)
                {
                    LastEditTransaction.CopyTransaction(trans);
                    Transactions[Transactions.IndexOf(LastEditTransaction)] = LastEditTransaction;
                }
            }
        }

        #region Lista

        private ObservableCollection<Transaction> _transactions;
        /// <summary>
        /// EntitiesList4Tree and NoData both derive from this collection, so the setter raises
        /// change notifications for them too.
        /// </summary>
        public ObservableCollection<Transaction> Transactions
        {
            get => _transactions;
            set
            {
                SetProperty(ref _transactions, value);
                OnPropertyChanged(nameof(EntitiesList4Tree));
                OnPropertyChanged("NoData");
            }
        }

        /// <summary>
        /// Same collection as Transactions, under the name the tree binds to.
        /// </summary>
        public ObservableCollection<Transaction> EntitiesList4Tree
        {
            get { return _transactions; }
        }

        /// <summary>
        /// False when the collection is null. It is true only for a loaded, empty list.
        /// </summary>
        public bool NoData => Transactions?.Count == 0;

        #endregion

        #region Filter

        private bool filterVisible;
        public bool FilterVisible
        {
            get { return filterVisible; }
            set
            {
                // SearchIcon depends on this flag, so its notification is raised as well.
                SetProperty(ref filterVisible, value);
                OnPropertyChanged("SearchIcon");
            }
        }

        /// <summary>
        /// Wskazuje czy filtr jest w stanie ustawienia domyślnego czy innego
        /// </summary>
        public LANDAVIKButton.eState FiltersState
        {
            // The filter icon shows NotActive while the filter is missing or still at its default
            // values. Any other filter shows Active.
            get
            {
                if (filterInfo == null || filterInfo.IsDefaultValue(true))
                {
                    return LANDAVIKButton.eState.NotActive;
                }
                else
                {
                    return LANDAVIKButton.eState.Active;
                }
            }
        }

        #endregion

        #region Szukaj
        private string _searchText;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // Each change re-filters _transactionsAll in memory without querying the manager.
                // Before the first load it only stores the text.
                SetProperty(ref _searchText, value);
                if (_transactionsAll != null)
                {
                    Transactions = new ObservableCollection<Transaction>(_transactionsAll.Where(p => FilterTransaction(p)));
                }
            }
        }

        /// <summary>
        /// Icon name for the toggle: "FilterMinus" while the filter bar is open, "FilterPlus"
        /// otherwise.
        /// </summary>
        public string SearchIcon
        {
            get
            {
                if (FilterVisible) return "FilterMinus";
                return "FilterPlus";
            }
        }
        #endregion

        #region Parametry widoku

        private List<ChoiceListItem> _paramList;
        public List<ChoiceListItem> ParamList
        {
            get { return _paramList;}
            set { SetProperty(ref _paramList, value);}
        }

        // informuje że wyświetlona jest lista parametrów widoku
        private bool _paramListVisible;
        public bool ParamListVisible
        {
            get { return _paramListVisible; }
            set { SetProperty(ref _paramListVisible, value); }
        }
        #endregion

        #region Komendy

        #region Command - widoku z okna parametrów
        private ICommand tSizeCommand;
        public ICommand TSizeCommand
        {
            get
            {
                if (tSizeCommand == null)
                {
                    tSizeCommand = new Command(() =>
                    {
                        // Toggles the view-parameter list. ParamListChanged and LoadData close it
                        // again.
                        ParamListVisible = !ParamListVisible;
                    });
                }
                return tSizeCommand;
            }
        }

        /// <summary>
        /// Values 0 to 2 select a view size, and 100 or 101 select a sort order offset by 100. The
        /// "OK" icon ticks the current choices. For example, with _tsize 1 and _tsort 0, the items
        /// with values 1 and 100 are ticked.
        /// </summary>
        private void PrepareParamList()
        {
            var paramList = new List<ChoiceListItem>()
            {
                new ChoiceListItem()
                {
                    Value = 0, IconName = (_tsize == 0) ? "OK" : "", Name = AppResources.ParamListCompactView,
                },
                new ChoiceListItem()
                {
                    Value = 1, IconName = (_tsize == 1) ? "OK" : "", Name = AppResources.ParamListNormalView
                },
                new ChoiceListItem()
                {
                    Value = 2, IconName = (_tsize == 2) ? "OK" : "", Name = AppResources.ParamListFullView
                },
                new ChoiceListItem()
                {
                    Value = 100, IconName = (_tsort == 0) ? "OK" : "", Name = AppResources.ParamListFromLatest
                },
                new ChoiceListItem()
                {
                    Value = 101, IconName = (_tsort == 1) ? "OK" : "", Name = AppResources.ParamListFromOldest
                },
            };
            ParamList = paramList;
        }

        /// <summary>
        /// Values below 100 set the size, and larger values set the sort after subtracting 100. For
        /// example, 101 sets _tsort to 1. The new value is saved to params only when it differs.
        /// </summary>
        public async Task ParamListChanged(int value)
        {
            bool bChanged = false;
            if (value < 100)
            {   // zmiana rozmiaru widoku
                if (_tsize != value)
                {
                    _tsize = value;
                    _paramManager.SetParamInt(eParam.TRANSACTION_SIZE, _tsize);
                    bChanged = true;
                }
            }
            else
            {
                value -= 100;
                if (_tsort != value)
                {
                    _tsort = value;
                    _paramManager.SetParamInt(eParam.TRANSACTION_SORT, _tsort);
                    bChanged = true;
                }   
            }

            // jeżeli coś zmieniło - czyli wartośc jest inna od oryginalnej - odśwież listę
            if (bChanged)
            {
                // After the reload the list is rebuilt, so the ticks move to the new choice.
                await ReloadData();
                PrepareParamList();
            }
            
            // Closes the list even when nothing changed.
            ParamListVisible = false;
        }
        #endregion

        #region Command - Filtr

        private ICommand filterCommand;
        public ICommand FilterCommand
        {
            get
            {
                if (filterCommand == null)
                {
                    filterCommand = new Command(() =>
                    {
                        // Closing an open filter bar first resets the filter to defaults and
                        // reloads. Both opening and closing clear the search text.
                        ParamListVisible = false;
                        if (filterVisible)
                        {   // reset filter to default
                            FilterChanged(new TransactionFilterInfo());
                        }

                        FilterVisible = !FilterVisible;
                        OnClearSearch();

                        OnPropertyChanged("FilterVisible");

                        if (filterVisible)
                        {
                            // Logged only when the bar is being opened.
                            AFContainer.FirebaseAnalyticsService.LogEvent("TransactionFilterOn");
                        }
                    });
                }
                return filterCommand;
            }
        }


        // widok okna z filtrami
        private ICommand filterPanelCommand;
        public ICommand FilterPanelCommand
        {
            get
            {
                if (filterPanelCommand == null)
                {
                    filterPanelCommand = new Command(async () =>
                    {
                        // The filter page receives the current filter and a flag for the
                        // transactions view.
                        var param = new InitParamBundle()
                        {
                            { "FilterInfo", filterInfo },
                            { "TransactionsView", true }
                        };

                        var page = new TransactionFilterPage(param);
                        await NavigationPushAsync(page);

                        // The callback is assigned after the push completes. The chosen filter
                        // then comes back through FilterChanged.
                        page.FilterChanged = FilterPage_FilterChanged;
                    });
                }
                return filterPanelCommand;
            }
        }

        private void FilterPage_FilterChanged(TransactionFilterInfo filter)
        {
            FilterChanged(filter);
        }

        #endregion

        #region Command - Clear search

        private ICommand clearSearchCommand;
        public ICommand ClearSearchCommand
        {
            get
            {
                if (clearSearchCommand == null)
                {
                    clearSearchCommand = new Command(OnClearSearch);
                }
                return clearSearchCommand;
            }
        }

        public void OnClearSearch()
        {
            AFContainer.KeyboardService.DismissKeyboard();
            // Clearing SearchText makes its setter rebuild Transactions from the full list.
            SearchText = null;
        }

        #endregion

        #region Command - Period changed

        private ICommand periodChangedCommand;
        public ICommand PeriodChangedCommand
        {
            get
            {
                if (periodChangedCommand == null)
                {
                    periodChangedCommand = new Command(async () =>
                    {
                        // A period change needs a full reload because the period is part of the
                        // load criteria.
                        await ReloadData();
                    });
                }
                return periodChangedCommand;
            }
        }
        #endregion

        #endregion

    }
}
