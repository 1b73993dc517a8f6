/*
 * Drives the screen for adding or editing one income, expense or transfer entry: it holds the
 * entity being edited, exposes bindable fields for date, amounts, accounts, category, contractor,
 * markers, photos and location, and writes them back on save. InitializeViewModel decides add
 * versus edit and the operation type, and InitializeData relies on those two values to either seed
 * defaults or fill the fields from the stored entity. Selection pages opened by the tap commands
 * report back through callbacks that set the matching properties, whose setters raise the
 * dependent change notifications. SaveChanges copies the fields into the entity through
 * PrepareDataToSave, stores it with its marker elements and document rows, deletes replaced photo
 * files, reports the result through OnTransSaved and recalculates the balances of every account
 * the entry touches before or after the edit.
 */
using landavik.Common;
using landavik.Common.ExtensionMethods;
using landavik.Common.Logging;
using landavik.Common.Models;
using landavik.Common.Enums;
using landavik.Common.Resources;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Managers.PictureManager;
using landavik.Common.Managers.GooglePlacesManager;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Views;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories;
using evsaNor.Repository.Repositories.AccountRepository;
using evsaNor.Repository.Repositories.TransactionsRepository;
using evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Repository.Repositories.DocumentRepository;
using evsaNor.Repository.Types;
using evsaNor.Sync.ConstantValues;
using evsaNor.Sync.Types.GoogleApi.Places;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    public partial class TransactionInOutViewModel : BaseViewModel
    {
        /// <summary>
        /// Callback raised after each save with whether the entry was new and a display-ready
        /// Transaction built from the saved entity; it is invoked from the worker thread that
        /// SaveTask starts, not from the UI thread.
        /// </summary>
        public System.Action<bool, Transaction> OnTransSaved;
        /// <summary>
        /// The entity being edited; for an edit it is the instance passed in the "Entity" parameter
        /// itself, so PrepareDataToSave and the location code write straight into the caller's
        /// object.
        /// </summary>
        protected TransactionEntity _entity = null;
        /// <summary>
        /// True for a new entry until its first save; SaveTask clears it so a second save from the
        /// same screen updates the stored row instead of adding another.
        /// </summary>
        bool _addNew;
        /// <summary>
        /// Copy of the entity taken before any edit, null for new entries; UpdateBalances uses its
        /// account ids so an account removed from the entry still gets its balance recalculated.
        /// </summary>
        TransactionEntity _transactionBackup;
        /// <summary>
        /// Loaded in ReadSettings; account currencies are compared with its Id to decide whether a
        /// second amount in the account's own currency is shown.
        /// </summary>
        protected Currency _primaryCurrency;
        private readonly ITransactionManager _transactionManager = null;
        private readonly IParamManager _paramManager = null;
        protected IAccountManager _accountManager = null;
        private readonly IContractorManager _contractorManager = null;
        private readonly IMarkerManager _markerManager = null;
        private readonly IMarkerElemManager _markerElemManager = null;
        private readonly IPictureManager _pictureManager = null;
        private readonly ICurrencyManager _currencyManager = null;
        private readonly IDocumentManager _documentManager = null;
        private readonly IGooglePlacesManager _placesManager = null;

        /// <summary>
        /// Resolves every collaborator from the AFContainer service locator, so the view model is
        /// created without constructor arguments.
        /// </summary>
        public TransactionInOutViewModel() : base()
        {
            _transactionManager = Common.AFContainer.TransactionManager;
            _paramManager = Common.AFContainer.ParamManager;
            _accountManager = Common.AFContainer.AccountManager;
            _contractorManager = Common.AFContainer.ContractorManager;
            _markerManager = AFContainer.MarkerManager;
            _markerElemManager = AFContainer.MarkerElemManager;
            _currencyManager = AFContainer.CurrencyManager;
            _subCategoryManager = AFContainer.SubCategoryManager;
            _documentManager = AFContainer.DocumentManager;
            _placesManager = AFContainer.GooglePlacesManager;
            _pictureManager = AFContainer.PictureManager;
        }

        /// <summary>
        /// An "Entity" parameter holding a TransactionEntity means edit mode and the type comes
        /// from its Operation; anything else means a new entity whose type is parsed from the
        /// "OperationType" string by enum name, e.g. "Expense" gives OperationType.Expense and
        /// stores its integer value in Operation.
        /// </summary>
        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            base.InitializeViewModel(parameters);

            object entity;
            if (parameters.TryGetValue("Entity", out entity))
            {
                TransactionEntity tEnt = entity as TransactionEntity;
                if (tEnt != null)
                {
                    _addNew = false;
                    _entity = tEnt;
                    _transactionType = (OperationType)_entity.Operation;
                    // Snapshot taken before any field is changed, so the accounts the entry had
                    // when opened can be recalculated after saving.
                    _transactionBackup = new TransactionEntity(_entity);
                }
            }
            // Also reached when "Entity" is present but is not a TransactionEntity, which is then
            // treated as a new entry.
            if (_entity == null)
            {
                _addNew = true;
                _entity = new TransactionEntity();

                string oType;
                OperationType tp;
                // If the string is missing or is not a valid enum name, _transactionType keeps its
                // current value and the new entity's Operation is left as constructed.
                if (parameters.TryGetString("OperationType", out oType) && Enum.TryParse(oType, out tp))
                {
                    _transactionType = tp;
                    _entity.Operation = (int)tp;
                }
            }

            // A type outside these three cases leaves Title as the base class set it.
            switch (_transactionType)
            {
                case OperationType.Income:
                    Title = AppResources.Income;
                    break;
                case OperationType.Expense:
                    Title = AppResources.Expense;
                    break;
                case OperationType.Transfer:
                    Title = AppResources.TransactionBetweenAccounts;
                    break;
            }
        }

        /// <summary>
        /// Settings must be read before the add or load step, because InitNewTransaction checks
        /// LocalizationVisible and the currency-dependent properties compare against
        /// _primaryCurrency.
        /// </summary>
        protected override void InitializeData(InitParamBundle parameters)
        {
            base.InitializeData(parameters);
            ReadSettings();

            if (_addNew)
            {
                InitNewTransaction();
            }
            else
            {
                LoadFromDBObject();
            }

            // AmountLabel depends on _primaryCurrency, which ReadSettings has only just loaded, so
            // the binding is refreshed here.
            OnPropertyChanged(nameof(AmountLabel));
            UpdateAccount();
            UpdateAccountHas();
            UpdateAccountOwed();
            OnPropertyChanged(nameof(LocalizationVisible));
        }

        #region === DB ============

        /// <summary>
        /// Reads the three screen feature switches and the primary currency from the stored
        /// parameters and currency table.
        /// </summary>
        void ReadSettings()
        {
            PlanVisible = _paramManager.GetParamBool(eParam.TransactionPlan);
            LocalizationVisible = _paramManager.GetParamBool(eParam.TransactionLocalizationEnable);
            ContractorVisible = _paramManager.GetParamBool(eParam.TransactionContractorEnable);
            _primaryCurrency = _currencyManager.GetPrimaryCurrency();
        }

        /// <summary>
        /// A warranty and return of 0 show the NoPossibility text; Time starts as the current time
        /// of day taken from Date.
        /// </summary>
        void InitNewTransaction()
        {
            Date = DateTime.Now;
            Time = Date.TimeOfDay;
            Warranty = 0;
            Return = 0;
            Plan = false;

            // The suggested account is looked up on a worker thread and not awaited, so the screen
            // opens before it arrives; SetAccount fills it only for Income or Expense, so a
            // transfer gets no suggestion.
            Task.Run(() =>
            {
                Guid? accID = _transactionManager.FindSuggestedAccountId(_transactionType);
                if (accID.HasValue)
                {
                    Account acc = _accountManager.GetModelById(accID.Value);
                    SetAccount(acc);
                }
            }).ConfigureAwait(false);

            // Built synchronously; whether stored marker elements are attached depends on the
            // entity's ObjectState, as GetMarkers shows.
            Markers = GetMarkers(_entity);

            // The position lookup runs in the background only when location is enabled and the
            // entry is not a transfer; the finally clears IsBusyLocation even when the lookup
            // throws, which re-enables LocationTapCommand.
            if (LocalizationVisible && _transactionType != OperationType.Transfer)
            {
                Task.Run(async () =>
                {
                    try
                    {
                        IsBusyLocation = true;
                        await SetLocalizationForTransaction(_entity);
                    }
                    finally
                    {
                        IsBusyLocation = false;
                    }
                }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Writes the backing fields directly and raises notifications by hand, so setter side
        /// effects such as AccountHas clearing AmountCurrency do not run while stored values are
        /// being loaded; lookups by id run on worker threads through the awaited helpers.
        /// </summary>
        public virtual async void LoadFromDBObject()
        {
            Date = _entity.Date;
            Time = Date.TimeOfDay;
            OnPropertyChanged(nameof(Date));
            OnPropertyChanged(nameof(Time));
            _comments = _entity?.Comments;
            OnPropertyChanged(nameof(Comments));
            // Plan is stored as an integer and any nonzero value counts as planned.
            _plan = _entity.Plan != 0;
            OnPropertyChanged(nameof(Plan));
            _warranty= _entity.Warranty;
            OnPropertyChanged(nameof(Warranty));
            OnPropertyChanged(nameof(WarrantyUserFriendly));
            _return = _entity.Return;
            OnPropertyChanged(nameof(Return));
            OnPropertyChanged(nameof(ReturnUserFriendly));

            // Set through the backing fields so the account setters cannot clear _amountCurrency
            // before it is read from the entity below.
            _accountHas = await ReadAccount(_entity.IdAccountHas);
            _accountOwed = await ReadAccount(_entity.IdAccountOwed);
            UpdateAccount();
            UpdateAccountHas();
            UpdateAccountOwed();
            // Income keeps its amount on the receiving side and Expense on the paying side, the
            // same split SetTransactionAmount writes on save.
            if (_transactionType == OperationType.Income)
            {
                _amount = _entity.AmountHas;
                _amountCurrency = _entity.AmountCurrencyHas;
            }
            else if(_transactionType == OperationType.Expense)
            {
                _amount = _entity.AmountOwed;
                _amountCurrency = _entity.AmountCurrencyOwed;
            }

            OnPropertyChanged(nameof(AmountString));
            OnPropertyChanged(nameof(AmountCurrencyString));

            _subCategory = await GetSubCategory(_entity.IdSubCategory);
            OnPropertyChanged(nameof(SubCategoryUserFriendly));
            OnPropertyChanged(nameof(DisplayCategoryColor));

            _contractor = await GetContractor(_entity.IdContractor);
            OnPropertyChanged(nameof(ContractorUserFriendly));

            // Places and SelectedPlace are kept on the entity as JSON text; a null or empty string
            // means nothing was stored.
            if (!string.IsNullOrEmpty(_entity.Places))
            {
                _places = JsonConvert.DeserializeObject<List<Place>>(_entity.Places);
            }

            if (!string.IsNullOrEmpty(_entity.SelectedPlace))
            {
                _selectedPlace = JsonConvert.DeserializeObject<Place>(_entity.SelectedPlace);
            }
            OnPropertyChanged(nameof(LocationData));

            // Rebuilt here because the marker elements stored for this entry are read by its id.
            Markers = GetMarkers(_entity);

            // Loaded last; setting the picture paths inside GetDocuments goes through the path
            // setters, which call SetDocument on the document rows just loaded.
            await GetDocuments(_entity.Id);
        }

        /// <summary>
        /// Returns null without a query when no id is given; the lookup runs on the thread pool so
        /// the caller can await it.
        /// </summary>
        async Task<Account> ReadAccount(Guid? idAccount)
        {
            return await Task.Run(() =>
            {
                if (!idAccount.HasValue)
                {
                    return null;
                }

                return _accountManager.GetModelById(idAccount.Value);
            });
        }

        /// <summary>
        /// Income fills the receiving account and Expense the paying account, and a transfer leaves
        /// both unchanged; going through the properties raises the label and currency
        /// notifications.
        /// </summary>
        void SetAccount(Account acc)
        {
            if (_transactionType == OperationType.Income)
            {
                AccountHas = acc;
            }
            if (_transactionType == OperationType.Expense)
            {
                AccountOwed = acc;
            }
        }

        /// <summary>
        /// Returns null for a missing id without a query; otherwise fetches the contractor entity
        /// on the thread pool.
        /// </summary>
        async Task<ContractorEntity> GetContractor(Guid? idContractor)
        {
            return await Task.Run(() =>
            {
                if (!idContractor.HasValue)
                {
                    return null;
                }

                return _contractorManager.GetEntityById(idContractor.Value);
            });
        }

        /// <summary>
        /// Returns null for a missing id without a query; otherwise fetches the subcategory model
        /// on the thread pool.
        /// </summary>
        async Task<SubCategory> GetSubCategory(Guid? idSubCategory)
        {
            return await Task.Run(() =>
            {
                if (!idSubCategory.HasValue)
                {
                    return null;
                }

                return _subCategoryManager.GetModelById(idSubCategory.Value);
            });
        }
        #endregion   DB =========

        #region === VALIDATE ========

        //---------------------------------------------------
        public override bool Validate(out string msg)
        {
            // Base validation runs first and the account check only adds to a passing result, so
            // msg keeps the base message when that fails.
            bool bValid = base.Validate(out msg);
            if (bValid)
            {
                // Because && binds tighter than ||, this reads as an income without a receiving
                // account or an expense without a paying account; transfers are not checked here.
                if (_transactionType == OperationType.Income && AccountHas == null
                    || _transactionType == OperationType.Expense && AccountOwed == null)
                {
                    msg = AppResources.ERR_ChooseAccount;
                    AFContainer.PopupService.ShowInformation("GarbeLia", msg, "OK");
                    // Marks the account field in error; SelectAccountAction clears the flag when
                    // the user picks an account.
                    _accountErr = true;
                    OnPropertyChanged(nameof(AccountColor));
                    bValid = false;
                }
            }

            return bValid;
        }

        #endregion   VALIDATE =====

        #region === MODIFY DATA ============

        /// <summary>
        /// Combines the date part of Date with the hours, minutes and seconds of Time; when Time is
        /// null the time comes from Date with seconds dropped, e.g. Date at 14:37:52 with no Time
        /// saves 14:37:00, while a Time of 09:05:30 saves 09:05:30 whatever time Date carries.
        /// </summary>
        protected virtual void PrepareDataToSave()
        {
            var d = this.Date;
            var t = this.Time;
            TimeSpan ts;
            if (t != null)
            {
                ts = (TimeSpan)t;
            }
            else
            {
                ts = new TimeSpan(d.TimeOfDay.Hours, d.TimeOfDay.Minutes, 0);
            }

            _entity.Date = new DateTime(d.Year, d.Month, d.Day, ts.Hours, ts.Minutes, ts.Seconds);

            // Unchecked stores 0; checked keeps an existing positive value and otherwise stores 1,
            // e.g. a stored 3 stays 3 and a stored 0 becomes 1.
            _entity.Plan = Plan ? (_entity.Plan > 0 ? _entity.Plan : 1) : 0;
            _entity.Warranty = Warranty;
            _entity.Return = Return;
            _entity.Comments = Comments;
            _entity.IdSubCategory = SubCategory?.Id;
            _entity.IdContractor = Contractor?.Id;
            _entity.IdAccountHas = AccountHas?.Id;
            _entity.IdAccountOwed = AccountOwed?.Id;
            // Both amount setters split the value onto the paying or receiving side according to
            // the operation type.
            SetTransactionAmount(Amount);
            SetTransactionAmountCurrency(AmountCurrency);
            // A null list or place serializes as the JSON literal null, which LoadFromDBObject
            // deserializes back to null.
            _entity.Places = JsonConvert.SerializeObject(_places);
            _entity.SelectedPlace = JsonConvert.SerializeObject(SelectedPlace);
        }

        /// <summary>
        /// The entity is filled first so the add or update call stores current values; only markers
        /// with a chosen element are passed on.
        /// </summary>
        void SaveData()
        {
            PrepareDataToSave();

            // Markers with no chosen element are dropped, so only actual selections are stored
            // with the entry.
            List<MarkerElemEntity> listME = this.Markers.Where(p => p.MarkerElem != null).Select(p => p.MarkerElem).ToList();
            // listDocum carries the document rows built by SetDocument or loaded by GetDocuments,
            // and may be null when neither has run.
            if (_addNew)
            {
                _transactionManager.AddTransaction(_entity, listME, listDocum);
            }
            else
            {
                _transactionManager.UpdateTransaction(_entity, listME, listDocum);
            }

            // Replaced and deleted photos leave the disk only once the entry no longer names them;
            // a file picked again, under the same name, stays.
            foreach (string oldFile in _replacedFiles.Where(f => f != ReceiptPicturePath && f != ProductPicturePath))
            {
                try
                {
                    // A file that fails to delete is left on disk.
                    File.Delete(oldFile);
                }
                catch
                {
                    // ignored
                }
            }
            // Emptied after the loop so a later save from the same screen does not try to delete
            // the same files again.
            _replacedFiles.Clear();
        }

        /// <summary>
        /// Runs the whole save on a worker thread while the base class shows a progress indicator
        /// with the SavingData text.
        /// </summary>
        public async Task SaveChanges()
        {
            Task proc = SaveTask();
            if (proc != null)
            {
                await ShowProgressTask(proc, AppResources.SavingData);
            }
        }

        /// <summary>
        /// The order matters: the entity is stored first, then the display Transaction is built
        /// from it and reported, and balances are recalculated last, when both the new and backup
        /// account ids are known.
        /// </summary>
        Task SaveTask()
        {
            return Task.Run(() =>
            {
                SaveData();

                // Display names, group names, colours and currency text are copied from the
                // current selections so the receiver can show the saved entry without reloading
                // it.
                Transaction transaction = new Transaction(_entity
                    , AccountOwed?.Name
                    , AccountOwed?.AccountGroup?.Name
                    , AccountHas?.Name
                    , AccountHas?.AccountGroup?.Name
                    , ((SubCategoryEntity)SubCategory)?.CategoryName
                    , SubCategory?.Category?.CatColor
                    , SubCategory?.Name
                    , SubCategory?.SubcatColor
                    , Contractor?.Name
                    , Contractor?.GetGroup()
                    , GetMarkerNames()
                    , GetAccount()?.Currency?.Name
                    , GetAccount()?.Currency?.LangId
                    , ContractorVisible
                    , PlanVisible
                    , _primaryCurrency.Name, 0, TreeLevel.Second, false, 0);

                OnTransSaved?.Invoke(_addNew, transaction);
                // From here on, repeat saves from this screen update the entity just added.
                _addNew = false;

                // Passing the backup makes accounts the entry used before the edit get
                // recalculated as well as the current ones.
                UpdateBalances(_entity, _transactionBackup);
            });
        }

        /// <summary>
        /// Writes the amount to the side the operation type uses and zeroes the other; e.g. an
        /// expense of 12.50 stores AmountHas 0 and AmountOwed 12.50, while a transfer of 12.50
        /// stores 12.50 on both sides; any other type leaves the entity unchanged.
        /// </summary>
        void SetTransactionAmount(decimal? dAmount)
        {
            if (_transactionType == OperationType.Income)
            {
                _entity.AmountHas = dAmount;
                _entity.AmountOwed = 0;
            }
            else if (_transactionType == OperationType.Expense)
            {
                _entity.AmountHas = 0;
                _entity.AmountOwed = dAmount;
            }
            else if (_transactionType == OperationType.Transfer)
            {
                _entity.AmountHas = dAmount;
                _entity.AmountOwed = dAmount;
            }
        }

        /// <summary>
        /// Same split as SetTransactionAmount, applied to the amount in the account's own currency.
        /// </summary>
        void SetTransactionAmountCurrency(decimal? dAmountCurrency)
        {
            if (_transactionType == OperationType.Income)
            {
                _entity.AmountCurrencyHas = dAmountCurrency;
                _entity.AmountCurrencyOwed = 0;
            }
            else if (_transactionType == OperationType.Expense)
            {
                _entity.AmountCurrencyHas = 0;
                _entity.AmountCurrencyOwed = dAmountCurrency;
            }
            else if (_transactionType == OperationType.Transfer)
            {
                _entity.AmountCurrencyHas = dAmountCurrency;
                _entity.AmountCurrencyOwed = dAmountCurrency;
            }
        }

        /// <summary>
        /// Gathers up to four account ids from the saved entity and from its pre-edit copy, removes
        /// duplicates and recalculates each balance; e.g. an expense moved from account A to
        /// account B yields A from the backup and B from the entity, so both are recalculated.
        /// Either argument may be null.
        /// </summary>
        public static void UpdateBalances(TransactionEntity transaction, TransactionEntity transactionBackup)
        {
            List<Guid> listAcc = new List<Guid>();
            if (transaction != null)
            {
                if (transaction.IdAccountOwed.HasValue)
                {
                    listAcc.Add(transaction.IdAccountOwed.Value);
                }
                if (transaction.IdAccountHas.HasValue)
                {
                    listAcc.Add(transaction.IdAccountHas.Value);
                }
            }
            if (transactionBackup != null)
            {
                if (transactionBackup.IdAccountOwed.HasValue)
                {
                    listAcc.Add(transactionBackup.IdAccountOwed.Value);
                }
                if (transactionBackup.IdAccountHas.HasValue)
                {
                    listAcc.Add(transactionBackup.IdAccountHas.Value);
                }
            }
            // Distinct keeps an account used in both versions from being recalculated twice.
            IEnumerable<Guid> listAccD = listAcc.Distinct();

            // Resolved from the container here because the method is static and cannot use the
            // instance field.
            IAccountManager accountManager = Common.AFContainer.AccountManager;
            foreach (Guid iAcc in listAccD)
            {
                AccountEntity acc = accountManager.GetEntityById(iAcc);
                accountManager.CalculateAccountBalance(acc);
            }
        }
        #endregion   MODIFY DATA =======

        #region === PROPERTIES ============

        /// <summary>
        /// Set only while initializing; every amount, account and label rule in this class branches
        /// on it.
        /// </summary>
        private OperationType _transactionType;
        public OperationType TransactionType { get => _transactionType; }

        private DateTime _date;
        public DateTime Date
        {
            get => this._date;
            set
            {
                SetProperty(ref this._date, value);
            }
        }

        /// <summary>
        /// Nullable so that a missing time makes PrepareDataToSave take the time from Date instead.
        /// </summary>
        private TimeSpan? _time;
        public TimeSpan? Time
        {
            get => this._time;
            set
            {
                SetProperty(ref this._time, value);
            }
        }

        private bool _plan;
        public bool Plan
        {
            get => _plan;
            set { SetProperty(ref _plan, value); }
        }

        private bool _planVisible;
        public bool PlanVisible
        {
            get => _planVisible;
            set { SetProperty(ref _planVisible, value); }
        }

        /// <summary>
        /// A number of months; 0 and 999 are shown with fixed texts by WarrantyUserFriendly rather
        /// than as a month count.
        /// </summary>
        private int _warranty;
        public int Warranty
        {
            get => _warranty;
            set
            {
                SetProperty(ref _warranty, value);
                OnPropertyChanged(nameof(WarrantyUserFriendly));
            }
        }

        /// <summary>
        /// Maps 0 to NoPossibility and 999 to Eternal; any other value, e.g. 3, becomes the month
        /// plural form chosen for the current culture.
        /// </summary>
        public string WarrantyUserFriendly
        {
            get
            {
                if (Warranty == 0) return AppResources.NoPossibility;
                if (Warranty == 999) return AppResources.Eternal;

                return evsaNor.Core.Lang.GetNamePlurals(Warranty, evsaNor.Core.Properties.Resources.MonthPlulars, LANDAVIKCommon.AppCurrentCulture.Name);
            }
        }

        /// <summary>
        /// Only expenses show the warranty and return rows.
        /// </summary>
        public bool WarrantyReturnVisible => (_transactionType == OperationType.Expense);

        /// <summary>
        /// A number of days; 0 and 999 are shown with fixed texts by ReturnUserFriendly.
        /// </summary>
        private int _return;
        public int Return
        {
            get => _return;
            set
            {
                SetProperty(ref _return, value);
                OnPropertyChanged(nameof(ReturnUserFriendly));
            }
        }

        /// <summary>
        /// Maps 0 to NoPossibility and 999 to NoLimit; any other value becomes the day plural form
        /// chosen for the current culture.
        /// </summary>
        public string ReturnUserFriendly
        {
            get
            {
                if (Return == 0) return AppResources.NoPossibility;
                if (Return == 999) return AppResources.NoLimit;

                return evsaNor.Core.Lang.GetNamePlurals(Return, evsaNor.Core.Properties.Resources.DayPlurals, LANDAVIKCommon.AppCurrentCulture.Name);
            }
        }

        private string _comments;
        public string Comments
        {
            get => _comments;
            set { SetProperty(ref _comments, value, "Comment"); }
        }

        private SubCategory _subCategory;
        public SubCategory SubCategory
        {
            get => _subCategory;
            set
            {
                // The display text and colour are derived from the subcategory, so both are raised
                // after each change.
                SetProperty(ref _subCategory, value);

                OnPropertyChanged(nameof(SubCategoryUserFriendly));
                OnPropertyChanged(nameof(DisplayCategoryColor));
            }
        }

        /// <summary>
        /// Shown as category and subcategory names joined by a dash, or empty when nothing is
        /// chosen.
        /// </summary>
        public string SubCategoryUserFriendly
        {
            get
            {
                if (SubCategory == null)
                {
                    return string.Empty;
                }

                return $"{SubCategory.CategoryName} - {SubCategory.Name}";
            }
        }

        /// <summary>
        /// Falls back to transparent when no subcategory is chosen, then converts the
        /// System.Drawing colour into the Xamarin.Forms colour the view binds to.
        /// </summary>
        public Xamarin.Forms.Color DisplayCategoryColor
        {
            get
            {
                return (Xamarin.Forms.Color)(SubCategory?.DisplayCategoryColor ?? System.Drawing.Color.Transparent);
            }
        }


        //---------------------------------------------------
        private ContractorEntity _contractor;
        public ContractorEntity Contractor
        {
            get => _contractor;
            set
            {
                SetProperty(ref _contractor, value, "SelectedContractor");
                OnPropertyChanged(nameof(ContractorUserFriendly));
            }
        }

        /// <summary>
        /// Empty text when no contractor is chosen, otherwise its name.
        /// </summary>
        public string ContractorUserFriendly
        {
            get
            {
                if (Contractor == null)
                {
                    return string.Empty;
                }

                return Contractor.Name;
            }
        }

        private bool _contractorVisible;
        public bool ContractorVisible
        {
            get => _contractorVisible;
            set { SetProperty(ref _contractorVisible, value); }
        }

        private Account _accountHas;
        /// <summary>
        /// The receiving account, used by income and by transfers.
        /// </summary>
        public Account AccountHas
        {
            get => _accountHas;
            set
            {
                SetProperty(ref _accountHas, value);
                // For income and transfers, choosing an account that leaves no foreign currency in
                // play clears the foreign amount so a stale value is not saved; e.g. switching an
                // income from a foreign-currency account to a primary-currency one sets
                // AmountCurrency to null.
                if (_transactionType != OperationType.Expense && !HasAccountDiffrentCurrency)
                {
                    AmountCurrency = null;
                }

                UpdateAccount();
                UpdateAccountHas();
            }
        }

        /// <summary>
        /// Refreshes the labels and visibility bindings tied to the receiving account.
        /// </summary>
        private void UpdateAccountHas()
        {
            OnPropertyChanged("AccountHasUserFriendly");
            OnPropertyChanged(nameof(AmountHasCurrencyLabel));
            OnPropertyChanged("IsAmountHasCurrencyVisible");
        }

        private Account _accountOwed;
        /// <summary>
        /// The paying account, used by expenses and by transfers.
        /// </summary>
        public Account AccountOwed
        {
            get => _accountOwed;
            set
            {
                SetProperty(ref _accountOwed, value);
                // Same rule as AccountHas from the paying side: for expenses and transfers a
                // change that leaves no foreign currency clears AmountCurrency.
                if (_transactionType != OperationType.Income && !HasAccountDiffrentCurrency)
                {
                    AmountCurrency = null;
                }

                UpdateAccount();
                UpdateAccountOwed();
            }
        }

        /// <summary>
        /// Refreshes the labels, visibility and layout bindings tied to the paying account.
        /// </summary>
        private void UpdateAccountOwed()
        {
            OnPropertyChanged("AccountOwedUserFriendly");
            OnPropertyChanged(nameof(AmountOwedCurrencyLabel));
            OnPropertyChanged("IsAmountOwedCurrencyVisible");
            OnPropertyChanged("RowNrHasCurrency");
        }

        /// <summary>
        /// Refreshes the bindings that depend on whichever account GetAccount returns for the
        /// current type.
        /// </summary>
        private void UpdateAccount()
        {
            OnPropertyChanged(nameof(AccountUserFriendly));
            OnPropertyChanged(nameof(AmountCurrencyLabel));
            OnPropertyChanged(nameof(HasAccountDiffrentCurrency));
            OnPropertyChanged(nameof(HasNotAccountDiffrentCurrency));
        }

        /// <summary>
        /// Shows the account GetAccount picks for the type, or empty text when none is chosen.
        /// </summary>
        public string AccountUserFriendly => GetAccount()?.Name ?? string.Empty;
        /// <summary>
        /// Set by Validate when the required account is missing and cleared by SelectAccountAction;
        /// AccountColor turns it into one of two colour keys.
        /// </summary>
        bool _accountErr;
        public string AccountColor => GetErrorColor(_accountErr);

        public string GetErrorColor(bool bErr)
        {
            return bErr ? "Error" : "BorderPrimary";
        }

        /// <summary>
        /// Compares the relevant account's currency with the primary currency; a transfer counts as
        /// foreign when either side differs. With no account chosen and a primary currency loaded,
        /// the lifted comparison of null against that id is true, so the flag stays set until an
        /// account in the primary currency is picked.
        /// </summary>
        public bool HasAccountDiffrentCurrency
        {
            get
            {
                bool bDiffCurrency = false;
                switch (_transactionType)
                {
                    case OperationType.Income:
                        bDiffCurrency = AccountHas?.CurrencyId != _primaryCurrency?.Id;
                        break;
                    case OperationType.Expense:
                        bDiffCurrency = AccountOwed?.CurrencyId != _primaryCurrency?.Id;
                        break;
                    case OperationType.Transfer:
                        bDiffCurrency = AccountHas?.CurrencyId != _primaryCurrency?.Id 
                            || AccountOwed?.CurrencyId != _primaryCurrency?.Id;
                        break;
                    default:
                        break;
                }

                return bDiffCurrency;
            }
        }

        public bool HasNotAccountDiffrentCurrency => !HasAccountDiffrentCurrency;

        private decimal? _amount;
        public decimal? Amount
        {
            get => _amount;
            set
            {
                SetProperty(ref _amount, value);
                OnPropertyChanged(nameof(AmountString));
            }
        }

        /// <summary>
        /// Reads the amount with the "F" fixed-point format, e.g. 12.5 shows as 12.50 under a
        /// culture with two decimal digits, or empty text when null. Writes are ignored while a
        /// foreign currency is involved, since the amount then comes from the currency page;
        /// accepted writes go to the backing field without raising notifications.
        /// </summary>
        public string AmountString
        {
            get
            {
                return Amount?.ToString("F") ?? string.Empty;
            }
            set
            {
                if (HasAccountDiffrentCurrency)
                {
                    return;
                }

                this._amount = value.ToDecimal();
            }
        }

        private decimal? _amountCurrency;
        public decimal? AmountCurrency
        {
            get => _amountCurrency;
            set
            {
                SetProperty(ref _amountCurrency, value);
                OnPropertyChanged(nameof(AmountCurrencyString));
            }
        }
        /// <summary>
        /// Read-only text; the value is set through AmountCurrency, from the currency page or by
        /// the account setters clearing it.
        /// </summary>
        public string AmountCurrencyString
        {
            get
            {
                return AmountCurrency?.ToString("F") ?? string.Empty;
            }
        }

        /// <summary>
        /// Returns the Amount resource followed by a colon, with the currency code in brackets when
        /// one is given, e.g. code EUR gives the resource text plus " (EUR):".
        /// </summary>
        protected static string GenerateAmountLabel(string currencyCode)
        {
            return string.IsNullOrEmpty(currencyCode) ? 
                AppResources.Amount + ":" : AppResources.Amount + " (" + currencyCode + "):";
        }

        /// <summary>
        /// Labelled with the primary currency code, or without a code when no primary currency is
        /// loaded.
        /// </summary>
        public string AmountLabel => GenerateAmountLabel(_primaryCurrency?.Name);

        /// <summary>
        /// Income uses the receiving account's currency and expense the paying one; any other type
        /// gets an empty label.
        /// </summary>
        public string AmountCurrencyLabel
        {
            get
            {
                switch (_transactionType)
                {
                    case OperationType.Income:
                        return AmountHasCurrencyLabel;
                    case OperationType.Expense:
                        return AmountOwedCurrencyLabel;
                    default:
                        return string.Empty;
                }
            }
        }

        public string AmountHasCurrencyLabel => GenerateAmountLabel(AccountHas?.Currency?.Name);
        public string AmountOwedCurrencyLabel => GenerateAmountLabel(AccountOwed?.Currency?.Name);

        #endregion   PROPERTIES =====

        #region === EVENTS ============
        /// <summary>
        /// Created once on first access and cached; the selection callback is assigned after the
        /// page has been pushed and replaces any earlier one on that page.
        /// </summary>
        ICommand accountTapCommand; public ICommand AccountTapCommand
        {
            get
            {
                if (accountTapCommand == null)
                {
                    accountTapCommand = new Xamarin.Forms.Command(async () =>
                    {
                        AccountsSelectionPage page = new AccountsSelectionPage(null);
                        await NavigationPushAsync(page);
                        page.SelectEntityAction = SelectAccountAction;
                    });
                }
                return accountTapCommand;
            }
        }

        /// <summary>
        /// Routes the picked account to the side the type uses and clears the error highlight set
        /// by Validate.
        /// </summary>
        void SelectAccountAction(Account account)
        {
            SetAccount(account);

            _accountErr = false;
            OnPropertyChanged(nameof(AccountColor));
        }

        //---------------------------------------------------
        ICommand subCategoryTapCommand; public ICommand SubCategoryTapCommand
        {
            get
            {
                if (subCategoryTapCommand == null)
                {
                    // Each tap opens a new page filtered by the current operation type passed as
                    // "CategoryType" and subscribes to its selection event.
                    subCategoryTapCommand = new Xamarin.Forms.Command(async () =>
                    {
                        SubCategoriesSelectionPage page = new SubCategoriesSelectionPage(new InitParamBundle("CategoryType", _transactionType));
                        await NavigationPushAsync(page);
                        page.SelectEntityAction += Page_SelectSubCategory;
                    });
                }
                return subCategoryTapCommand;
            }
        }

        private void Page_SelectSubCategory(SubCategory subcategory)
        {
            SubCategory = subcategory;
        }

        //---------------------------------------------------
        ICommand currencyAmountTapCommand; public ICommand CurrencyAmountTapCommand
        {
            get
            {
                if (currencyAmountTapCommand == null)
                {
                    // Passes both amounts and the relevant account's currency id and code to the
                    // modal page; a parameter of "Primary" marks it as opened from the primary
                    // amount field and any other value from the account currency field. The save
                    // handler is attached before the page is shown.
                    currencyAmountTapCommand = new Xamarin.Forms.Command(async (object param) =>
                    {
                        var parameters = new InitParamBundle();
                        parameters.Add("amountPrimaryCurrency", Amount);
                        parameters.Add("amountTargetCurrency", AmountCurrency);
                        parameters.Add("TargetCurrencyId", GetAccountCurrency()?.Id);
                        parameters.Add("TargetCurrencyCode", GetAccountCurrency()?.Name);

                        if(param.ToString() == "Primary")
                        {
                            parameters["OpenedFrom"] = CurrencyAmountOpenedFromEnum.FromPrimaryCurrency.ToString();
                        }
                        else
                        {
                            parameters["OpenedFrom"] = CurrencyAmountOpenedFromEnum.FromAccountCurrency.ToString();
                        }

                        CurrencyAmountPrimaryPage page = new CurrencyAmountPrimaryPage(parameters);
                        page.SaveAmountCurrency += Page_SaveAmountCurrency;
                        await NavigationPushModalAsync(new NavigationPage(page));
                    });
                }
                return currencyAmountTapCommand;
            }
        }

        /// <summary>
        /// Expense works with the paying account, while income and transfers use the receiving
        /// account; other types have no account.
        /// </summary>
        internal Account GetAccount()
        {
            switch (_transactionType)
            {
                case OperationType.Expense:
                    return AccountOwed;
                case OperationType.Transfer:
                case OperationType.Income:
                    return AccountHas;
                default:
                    return null;
            }
        }

        internal Currency GetAccountCurrency()
        {
            return GetAccount()?.Currency;
        }

        /// <summary>
        /// Copies both amounts back through the properties so their formatted texts refresh.
        /// </summary>
        private void Page_SaveAmountCurrency(object sender, CurrencyAmountViewModel vm)
        {
            Amount = vm.AmountPrimaryCurrency;
            AmountCurrency = vm.AmountTargetCurrency;
        }

        //---------------------------------------------------
        ICommand contractorTapCommand; public ICommand ContractorTapCommand
        {
            get
            {
                if (contractorTapCommand == null)
                {
                    contractorTapCommand = new Xamarin.Forms.Command(async () =>
                    {
                        ContractorSelectionPage page = new ContractorSelectionPage(null);
                        await NavigationPushAsync(page);
                        page.SelectEntityAction += Page_SelectContractor;
                    });
                }
                return contractorTapCommand;
            }
        }

        private void Page_SelectContractor(ContractorEntity contractor)
        {
            Contractor = contractor;
        }

        //---------------------------------------------------
        ICommand warrantyReturnTapCommand; public ICommand WarrantyReturnTapCommand
        {
            get
            {
                if (warrantyReturnTapCommand == null)
                {
                    // The "WARRANTY" parameter opens the page in warranty mode with the current
                    // warranty; any other value opens it in return mode with the current return
                    // period.
                    warrantyReturnTapCommand = new Xamarin.Forms.Command(async (object param) =>
                    {
                        var parameters = new InitParamBundle();
                        if (param is string t && t == "WARRANTY")
                        {
                            parameters.Add("Type", WarrantiesReturnsEnum.Warranties.ToString());
                            parameters.Add("Value", Warranty);
                        }
                        else
                        {
                            parameters.Add("Type", WarrantiesReturnsEnum.Returns.ToString());
                            parameters.Add("Value", Return);
                        }
                        WarrantiesReturnsPage page = new WarrantiesReturnsPage(parameters);
                        await NavigationPushModalAsync(new NavigationPage(page));
                        page.SelectValue = Page_SelectWarrantyReturn;
                    });
                }
                return warrantyReturnTapCommand;
            }
        }

        /// <summary>
        /// The mode reported by the page decides which field receives the value, so a result from
        /// the return page never overwrites the warranty.
        /// </summary>
        private void Page_SelectWarrantyReturn(WarrantiesReturnsEnum mode, int val)
        {
            if(mode == WarrantiesReturnsEnum.Returns)
            {
                Return = val;
            }
            else
            {
                Warranty = val;
            }
        }

        //---------------------------------------------------

        ObservableCollection<TransactionsMarker> _markers;

        /// <summary>
        /// Replacing the collection also refreshes MarkersListHeight, which depends on its count.
        /// </summary>
        public ObservableCollection<TransactionsMarker> Markers
        {
            get { return _markers; }
            set
            {
                SetProperty(ref _markers, value);
                OnPropertyChanged(nameof(MarkersListHeight));
            }
        }

        /// <summary>
        /// Yields -1 when at least one marker is listed and 0 when the list is empty or null.
        /// </summary>
        public int MarkersListHeight
        {
            get
            {
                if (this.Markers?.Count > 0)
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Attaches the element to the marker whose Id matches its MarkerId, doing nothing when
        /// none matches; the collection is then swapped for a copy, via null, so the bound list
        /// sees a new instance, since an item's own change does not raise a collection event.
        /// </summary>
        public void SetMarkerElem(MarkerElem markerElem)
        {
            var markerItem = Markers.FirstOrDefault(p => p.Id == markerElem.MarkerId);
            if (markerItem != null)
            {
                markerItem.MarkerElem = markerElem;

                ObservableCollection<TransactionsMarker> newList = new ObservableCollection<TransactionsMarker>(this.Markers);
                Markers = null;
                Markers = newList;

                OnPropertyChanged(nameof(Markers));
            }
        }

        /// <summary>
        /// Wraps every marker from the manager, attaches the stored element for this entry unless
        /// the entity is in the Added state, and keeps only markers flagged for the current type;
        /// e.g. a marker with Expense 1 and Income 0 appears only on expenses. A transfer gets an
        /// empty list because neither flag is checked for it.
        /// </summary>
        private ObservableCollection<TransactionsMarker> GetMarkers(TransactionEntity tx)
        {
            bool MatchesTransactionType(TransactionsMarker tm)
            {
                if (_transactionType == OperationType.Expense)
                {
                    return tm.Expense == 1;
                }
                if (_transactionType == OperationType.Income)
                {
                    return tm.Income == 1;
                }
                return false;
            }

            ObservableCollection<TransactionsMarker> lstMarkers;
            lstMarkers = new ObservableCollection<TransactionsMarker>();

            List<TransactionsMarker> allMarkers = _markerManager.GetEntities(true).Select(x => new TransactionsMarker(x)).ToList();

            List<MarkerElemEntity> colElems = GetMarkerElems(tx);
            foreach (var markerItem in allMarkers)
            {
                var storedElem = colElems.FirstOrDefault(f => f.MarkerId == markerItem.Id);

                if (storedElem != null && tx.ObjectState != ObjectStateEnum.Added)
                {
                    markerItem.MarkerElem = storedElem;
                }
                else
                {
                    markerItem.MarkerElem = null;
                }

                if (MatchesTransactionType(markerItem))
                {
                    lstMarkers.Add(markerItem);
                }
            }
            return lstMarkers;
        }
        /// <summary>
        /// For an entity not in the Added state, reads the elements linked to its id; the other
        /// list is not attached by GetMarkers, which drops stored elements for Added entities.
        /// </summary>
        List<MarkerElemEntity> GetMarkerElems(TransactionEntity tx)
        {
            if (tx.ObjectState != ObjectStateEnum.Added)
            {
                return _markerElemManager.GetMarkerElemsByTransactionId(tx.Id);
            }

            return _markerElemManager.GetMarkerElems(null, true);
        }

        /// <summary>
        /// Joins the chosen element names in marker-name order, skipping markers without a choice;
        /// e.g. "Colour" set to Red and "Size" set to Large gives "Red, Large".
        /// </summary>
        private string GetMarkerNames()
        {
            var sTemp = string.Empty;
            foreach (TransactionsMarker marker in this.Markers.OrderBy(s => s.Name))
            {
                if (marker.MarkerElem != null)
                {
                    if (!string.IsNullOrEmpty(sTemp))
                    {
                        sTemp += ", ";
                    }
                    sTemp += marker.MarkerElem.Name;
                }
            }
            return sTemp;
        }

        //---------------------------------------------------
        private string productPicturePath;

        /// <summary>
        /// On a real change the document row is updated first and only then is the path stored;
        /// SetDocument has to run before SetProperty because the comparison needs the old value.
        /// </summary>
        public string ProductPicturePath
        {
            get
            {
                return this.productPicturePath;
            }
            set
            {
                if (this.productPicturePath != value)
                {
                    SetDocument(_entity.Id, DocumentTypesEnum.Product, value);
                }
                SetProperty(ref this.productPicturePath, value);
                OnPropertyChanged(nameof(ProductPictureVisible));
                OnPropertyChanged(nameof(ProductPictureNotVisible));
            }
        }

        public bool ProductPictureVisible
        {
            get
            {
                return !string.IsNullOrEmpty(ProductPicturePath) ? true : false;
            }
        }

        public bool ProductPictureNotVisible
        {
            get
            {
                return !ProductPictureVisible;
            }
        }

        //---------------------------------------------------
        private string receiptPicturePath;
        /// <summary>
        /// Same as ProductPicturePath for the receipt or invoice photo: only a changed path updates
        /// the document row before the new value is stored.
        /// </summary>
        public string ReceiptPicturePath
        {
            get
            {
                return this.receiptPicturePath;
            }
            set
            {
                if (this.receiptPicturePath != value)
                {
                    SetDocument(_entity.Id, DocumentTypesEnum.ReceiptInvoice, value);
                }

                SetProperty(ref this.receiptPicturePath, value);
                OnPropertyChanged(nameof(ReceiptPictureVisible));
                OnPropertyChanged(nameof(ReceiptPictureNotVisible));
            }
        }

        public bool ReceiptPictureVisible
        {
            get
            {
                return !string.IsNullOrEmpty(ReceiptPicturePath) ? true : false;
            }
        }

        public bool ReceiptPictureNotVisible
        {
            get
            {
                return !ReceiptPictureVisible;
            }
        }

        /// <summary>
        /// The "Product" parameter targets the product photo and anything else the receipt, and the
        /// menu always offers the add options.
        /// </summary>
        ICommand addImageTapCommand; public ICommand AddImageTapCommand
        {
            get
            {
                if (addImageTapCommand == null)
                {
                    addImageTapCommand = new Xamarin.Forms.Command(async (object param) =>
                    {
                        DocumentTypesEnum docType = DocumentTypesEnum.ReceiptInvoice;
                        if (param is string t && t == "Product")
                        {
                            docType = DocumentTypesEnum.Product;
                        }

                        await PhotoAction(docType, true);
                    });
                }
                return addImageTapCommand;
            }
        }

        /// <summary>
        /// With bNew the menu offers camera and gallery, otherwise show, change and delete; the
        /// chosen localized text is matched against the same resources, so cancel or an unknown
        /// choice does nothing. New photos are stored under a folder named by the entry id, and an
        /// empty path from the picker, e.g. a cancelled gallery, leaves the current photo.
        /// </summary>
        public async Task PhotoAction(DocumentTypesEnum docType, bool bNew)
        {
            List<string> lstOptions = new List<string>();

            if (bNew)
            {
                lstOptions.Add(AppResources.AddFromCamera);
                lstOptions.Add(AppResources.AddFromGallery);
            }
            else
            {
                lstOptions.Add(AppResources.Show);
                lstOptions.Add(AppResources.ChangeFromCamera);
                lstOptions.Add(AppResources.ChangeFromGallery);
                lstOptions.Add(AppResources.Delete);
            }

            string sAction = await AFContainer.PopupService.ShowChoiceList(null, CommonResources.Cancel, null, lstOptions.ToArray());
            if (sAction == AppResources.Show)
            {
                await NavigationPushAsync(new PhotoImageViewPage(docType == DocumentTypesEnum.ReceiptInvoice ? AppResources.ReceiptInvoice : AppResources.ProductPhoto
                        , docType == DocumentTypesEnum.ReceiptInvoice ? ReceiptPicturePath : ProductPicturePath));
            }
            else if (sAction == AppResources.AddFromCamera || sAction == AppResources.ChangeFromCamera)
            {
                // The name is "Receipt_" or "Product_" plus a timestamp to the second and ".jpg",
                // so two captures within the same second get the same name.
                string fileName = (docType == DocumentTypesEnum.ReceiptInvoice ? "Receipt_" : "Product_") + DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
                string sPhotoPath = await _pictureManager.TakePhotoFromCamera(_entity.Id.ToString(), fileName);

                if (!string.IsNullOrEmpty(sPhotoPath))
                {
                    SavePhoto(docType, sPhotoPath);
                }
            }
            else if (sAction == AppResources.AddFromGallery || sAction == AppResources.ChangeFromGallery)
            {
                string sPhotoPath = await _pictureManager.PickPhotoFromGallery(_entity.Id.ToString());
                if (!string.IsNullOrEmpty(sPhotoPath)) // Item selected
                {
                    SavePhoto(docType, sPhotoPath);
                }
            }
            else if (sAction == AppResources.Delete)
            {
                // Deleting only queues the old file through SavePhoto with an empty path after
                // confirmation; the file itself is removed on save.
                AFContainer.PopupService.Show(AppResources.Photo, AppResources.DeletePhoto, AppResources.BtnYes, () =>
                 {
                     SavePhoto(docType, String.Empty);
                 }, AppResources.BtnNo);
            }
        }

        /// <summary>
        /// An empty newFile clears the photo, and the path setters then update the matching
        /// document row.
        /// </summary>
        void SavePhoto(DocumentTypesEnum docType, string newFile)
        {
            if (docType == DocumentTypesEnum.ReceiptInvoice)
            {
                // The old file is removed, when the entry is saved, only when a different file
                // replaces it, so choosing the same path again keeps it.
                if (!string.IsNullOrEmpty(ReceiptPicturePath) && ReceiptPicturePath != newFile)
                {
                    _replacedFiles.Add(ReceiptPicturePath);
                }
                ReceiptPicturePath = newFile;
            }
            else
            {
                if (!string.IsNullOrEmpty(ProductPicturePath) && ProductPicturePath != newFile)
                {
                    _replacedFiles.Add(ProductPicturePath);
                }
                ProductPicturePath = newFile;
            }
        }

        /// <summary>
        /// Document rows for this entry, loaded by GetDocuments or created by SetDocument, and
        /// passed with the entry to the add or update call.
        /// </summary>
        List<DocumentEntity> listDocum;
        /// <summary>
        /// Photo paths no longer used by the entry, deleted from disk in SaveData.
        /// </summary>
        readonly List<string> _replacedFiles = new List<string>();

        /// <summary>
        /// Loads the entry's documents and fills each picture path from the first document of its
        /// type; a type with no document gets an empty path.
        /// </summary>
        private async Task GetDocuments(Guid? idTrans)
        {
            if (!idTrans.HasValue)
            {
                return;
            }
            listDocum = await _documentManager.GetDocumentByTransactionId(idTrans.Value);
            if (listDocum != null && listDocum.Count > 0)
            {
                var doc = listDocum.FirstOrDefault(x => x.Type == (int)DocumentTypesEnum.Product);
                var sPath = doc != null ? _pictureManager.GetDocumPath(idTrans.ToString(), doc.Name) : string.Empty;
                ProductPicturePath = !string.IsNullOrEmpty(sPath) ? sPath : string.Empty;

                doc = listDocum.FirstOrDefault(x => x.Type == (int)DocumentTypesEnum.ReceiptInvoice);
                sPath = doc != null ? _pictureManager.GetDocumPath(idTrans.ToString(), doc.Name) : string.Empty;
                ReceiptPicturePath = !string.IsNullOrEmpty(sPath) ? sPath : string.Empty;
            }
        }

        /// <summary>
        /// A missing row for the type is created only for a non-blank path, so clearing a photo
        /// that never had a row does nothing; clearing an existing row blanks its name and
        /// extension but keeps it in the list. A non-blank path is split into name and extension by
        /// the picture manager.
        /// </summary>
        void SetDocument(Guid idTrans, DocumentTypesEnum docType, string path)
        {
            if (listDocum == null)
            {
                listDocum = new List<DocumentEntity>();
            }

            var doc = listDocum?.FirstOrDefault(x => x.Type == ((int)docType));
            if (doc == null)
            {
                if (!string.IsNullOrWhiteSpace(path))
                {
                    doc = new DocumentEntity()
                    {
                        Type = (int)docType,
                        TransactionId = idTrans,
                        Date = DateTime.Now
                    };
                    listDocum.Add(doc);
                }
                else
                {
                    return;
                }
            }

            if (string.IsNullOrWhiteSpace(path))
            {
                doc.Name = string.Empty;
                doc.Ext = string.Empty;
            }
            else
            {
                _pictureManager.ExtractNameExt(path, out string sName, out string sExt);
                doc.Name = sName;
                doc.Ext = sExt;
            }
        }

        //---------------------------------------------------

        private List<Place> _places;
        private Place _selectedPlace;
        public Place SelectedPlace
        {
            get => _selectedPlace;
            set { SetProperty(ref _selectedPlace, value); }
        }

        /// <summary>
        /// Shows the chosen place, else the first place found nearby, else the raw coordinates
        /// joined by a semicolon, else empty text.
        /// </summary>
        public string LocationData
        {
            get
            {
                var data = string.Empty;

                if(SelectedPlace != null)
                {
                    data = GetUserFriendlyInformationAboutPlace(SelectedPlace);
                }

                // Until a place is chosen, the first place found nearby is shown.
                if(SelectedPlace == null && _places != null && _places.Any())
                {
                    data = GetUserFriendlyInformationAboutPlace(_places.First());
                }

                if(string.IsNullOrEmpty(data) && _entity?.Latitude != null && _entity?.Longitude != null)
                {
                    data = $"{_entity.Latitude};{_entity.Longitude}";
                }

                return data;
            }
        }

        /// <summary>
        /// Name and address go on separate lines; a blank name leaves the address alone and a blank
        /// address leaves the name alone.
        /// </summary>
        private string GetUserFriendlyInformationAboutPlace(Place place)
        {
            var data = place.Name;
            if (!string.IsNullOrWhiteSpace(place.Address))
            {
                if (!string.IsNullOrWhiteSpace(data))
                {
                    data += Environment.NewLine;
                }

                data += place.Address;
            }
            return data;
        }

        /// <summary>
        /// True while the background position and place lookup runs; LocationTapCommand ignores
        /// taps meanwhile.
        /// </summary>
        bool isBusyLocation;
        public bool IsBusyLocation { get => isBusyLocation; set => SetProperty(ref isBusyLocation, value); }

        private bool _localizationVisible;
        public bool LocalizationVisible { get => _localizationVisible; set { SetProperty(ref _localizationVisible, value); } }

        ICommand locationTapCommand;
        public ICommand LocationTapCommand
        {
            get
            {
                if (locationTapCommand == null)
                {
                    // When nearby places were found but none chosen, a chooser list opens;
                    // otherwise the map page opens with the stored coordinates and the current
                    // choice.
                    locationTapCommand = new Xamarin.Forms.Command(async () =>
                    {
                        if (!IsBusyLocation)
                        {
                            if (SelectedPlace == null && _places != null && _places.Any())
                            {
                                PlacesChooserPage pagePlaces = new PlacesChooserPage(new InitParamBundle("Places", _places));
                                await NavigationPushAsync(pagePlaces);
                                pagePlaces.SelectEntityAction = PagePlaces_SelectPlace;
                            }
                            else
                            {
                                InitParamBundle paramBundle = new InitParamBundle();
                                paramBundle.Add("Latitude", _entity.Latitude);
                                paramBundle.Add("Longitude", _entity.Longitude);
                                paramBundle.Add("SelectedPlace", SelectedPlace);

                                LocationPage pageLocation = new LocationPage(paramBundle);
                                await NavigationPushModalAsync(new NavigationPage(pageLocation));
                                pageLocation.PlaceChanged += PageLocation_PlaceChanged;
                            }
                        }
                    });
                }
                return locationTapCommand;
            }
        }

        /// <summary>
        /// SelectedPlace's setter does not refresh LocationData, so it is raised here.
        /// </summary>
        private void PagePlaces_SelectPlace(Place place)
        {
            SelectedPlace = place;
            OnPropertyChanged(nameof(LocationData));
        }

        /// <summary>
        /// Null arguments mean the location was removed, so the choice, the nearby list and both
        /// coordinates are cleared; otherwise the coordinates come from the place's geometry and
        /// the place's contractor replaces the current one only when it is given.
        /// </summary>
        private void PageLocation_PlaceChanged(object sender, PlaceEventArgs e)
        {
            if (e != null)
            {
                SelectedPlace = e.Place;
                _entity.Latitude = e.Place?.Geo?.Location?.Latitude;
                _entity.Longitude = e.Place?.Geo?.Location?.Longitude;

                if(e.contractorEntity != null)
                {
                    Contractor = e.contractorEntity;
                }
            }
            else
            {
                SelectedPlace = null;
                _places = null;
                _entity.Latitude = null;
                _entity.Longitude = null;
            }

            OnPropertyChanged(nameof(LocationData));
        }

        /// <summary>
        /// Writes the device position onto the given entity and then looks up places for it; any
        /// failure is logged instead of thrown, so the background task ends quietly.
        /// </summary>
        private async Task SetLocalizationForTransaction(TransactionEntity transaction)
        {
            try
            {
                var currentPosition = await CrossGeolocator.Current.GetPositionAsync();
                if (currentPosition != null)
                {
                    transaction.Latitude = currentPosition.Latitude;
                    transaction.Longitude = currentPosition.Longitude;

                    await GetPlacesAndAssignToTransaction(transaction);
                }
            }
            catch (Exception ex)
            {
                LogErrorManager.LogError(ex, "TransactionViewModel", $"SetLocalizationForTransaction| Latitude: {transaction?.Latitude}");
            }

        }

        /// <summary>
        /// Catches lookup failures separately so they are logged under their own tag and the
        /// position already written stays on the entity.
        /// </summary>
        private async Task GetPlacesAndAssignToTransaction(TransactionEntity transaction)
        {
            try
            {
                await AssignPlacesToTransaction(transaction);
            }
            catch (Exception ex)
            {
                LogErrorManager.LogError(ex, "TransactionViewModel", $"GetPlacesAndAssignToTransaction| Latitude: {transaction?.Latitude}");
            }
        }

        /// <summary>
        /// Without both coordinates nothing happens; otherwise LocationData is raised at once so
        /// the coordinates show while places are fetched, and places are fetched only with an
        /// active login, with a single result chosen automatically.
        /// </summary>
        private async Task AssignPlacesToTransaction(TransactionEntity transaction)
        {
            if (transaction.Latitude == null || transaction.Longitude == null)
            {
                return;
            }

            OnPropertyChanged(nameof(LocationData));

            if (_paramManager.IsActiveLogin())
            {
                var places = await _placesManager.GetPlaces(transaction.Latitude.Value, transaction.Longitude.Value, LANDAVIKCommon.AppCurrentCulture.Name);

                if (places != null)
                {
                    _places = places;

                    if (_places.Count == 1)
                    {
                        SelectedPlace = _places[0];
                    }
                }
            }

            // An entity in the Unchanged state is saved at once and the location change is
            // broadcast with it, so a location that arrives later is stored without the user
            // saving again.
            if (transaction.ObjectState == ObjectStateEnum.Unchanged)
            {
                SaveData();
                Xamarin.Forms.MessagingCenter.Send(transaction, LANDAVIKMessages.msgTransactionLocalizationChanged);
            }
            OnPropertyChanged(nameof(LocationData));
        }
        #endregion   EVENTS =====
    }
}
