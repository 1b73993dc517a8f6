/*
 * Wraps a stored transaction with the names, colors, currency codes and display settings needed to
 * show it in a tree or list. Most of the added members are read-only getters that recompute on
 * every read, turning Operation, Tsize and these fields into text, colors and visibility flags.
 * Tsize acts as a detail level: 0 is the compact form, 1 adds accounts and the normal amount, and
 * above 1 also adds comment, contractor and markers. The plain fields are filled either by the
 * long constructor or by CopyTransaction, and the getters read whatever those calls last stored.
 */
using System;
using System.Collections.Generic;
using evsaNor.Repository.Entities;
using evsaNor.Sync.ConstantValues;
using Xamarin.Forms;
using landavik.Common.Resources;
using landavik.Common.ExtensionMethods;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace landavik.Common.Models
{
    public class Transaction : TransactionEntity, IF4FTreeViewItem, INotifyPropertyChanged
    {
        public string AccountOwedName { get; set; }
        public string AccountOwedGroupName { get; set; }
        public string AccountHasName { get; set; }
        public string AccountHasGroupName { get; set; }
        public string CategoryName { get; set; }
        public int? CategoryColor { get; set; }
        public string SubCategoryName { get; set; }
        public int? SubCategoryColor { get; set; }
        public string ContractorName { get; set; }
        public string ContractorGroupName { get; set; }
        public string CurrencyCode { get; set; }
        public string CurrencyLangId { get; set; }
        public string MarkerNameList { get; set; }
        public List<MarkerElemEntity> MarkerList { get; set; }
        public bool ContractorVisibleParam { get; set; }
        public bool PlanVisibleParam { get; set; }
        public string PrimaryCurrencyCode { get; set; }
        public int Tsize { get; set; }
        public TreeLevel Level { get; set; }
        public bool CanDelete { get; set; }
        public int ChildrenCount { get; set; }

        #region Public acessors

        public string DateUserFriendly
        {
            get { return Date.ToString("dd.MM.yyyy HH:mm", LANDAVIKCommon.AppCurrentCulture); }
        }

        public bool DateCompactVisible
        {
            get { return Operation == (int)OperationType.Transfer && Tsize == 0; }
        }

        public bool DateVisible
        {
            get { return !DateCompactVisible; }
        }

        public double DateSize
        {
            // Font size for the date: 13 in the compact form (Tsize 0) and 15 at any higher detail
            // level.
            get { return Tsize == 0 ? 13 : 15; }
        }

        public bool PlanVisible
        {
            get
            {
                // Needs both the caller's setting and a nonzero Plan from the base entity, so a
                // plan value of 0 is hidden even when the setting is on.
                return PlanVisibleParam && Plan != 0;
            }
        }

        public decimal? Amount
        {
            // Income and transfer operations read the Has side, and every other value reads the
            // Owed side.
            // AmountCurrency below uses the same rule.
            get { return Operation == (int)OperationType.Income || Operation == (int)OperationType.Transfer ? AmountHas : AmountOwed; }
        }

        public decimal? AmountCurrency
        {
            get { return Operation == (int)OperationType.Income || Operation == (int)OperationType.Transfer ? AmountCurrencyHas : AmountCurrencyOwed; }
        }

        public string DisplayCategoryName
        {
            get
            {
                var result = string.Empty;
                if (!string.IsNullOrWhiteSpace(CategoryName)) result += CategoryName;
                // The separator is added only when both parts have text, so "Food" and "Bread"
                // give "Food - Bread", only "Bread" gives "Bread", and two blank names give an
                // empty string.
                if (!string.IsNullOrWhiteSpace(CategoryName) && !string.IsNullOrWhiteSpace(SubCategoryName)) result += " - ";
                if (!string.IsNullOrWhiteSpace(SubCategoryName)) result += SubCategoryName;
                return result;
            }
        }

        public Color DisplayCategoryColor
        {
            get
            {
                // When neither color is set, the color comes from the application resource
                // "TransBackground", which must exist in Application.Current.Resources.
                if (SubCategoryColor == null && CategoryColor == null) 
                    return (Color)Application.Current.Resources["TransBackground"];
                // The subcategory color wins over the category color. The stored int is cast to
                // uint and passed to Color.FromUint. CategoryColor.Value is only reached when
                // SubCategoryColor is null, and the check above has already returned if
                // CategoryColor is null too.
                return Color.FromUint((uint) (SubCategoryColor ?? CategoryColor.Value));
            }
        }

        public bool CategoryVisible
        {
            // Matches the rule in DisplayCategoryName: either name alone is enough to show the
            // category line.
            get { return !string.IsNullOrWhiteSpace(CategoryName) || !string.IsNullOrWhiteSpace(SubCategoryName); }
        }

        public string DisplayAccountName
        {
            get
            {
                // Income and expense operations show a single account. Any other operation shows
                // both accounts on two labelled lines, so that text is never blank.
                if (Operation == (int)OperationType.Income || Operation == (int)OperationType.Expense)
                    return Operation == (int)OperationType.Income ? AccountHasName : AccountOwedName;
                return $"{CommonResources.AccountOwed}: {AccountOwedName}{Environment.NewLine}{CommonResources.AccountHas}: {AccountHasName}";
            }
        }

        public bool AccountVisible
        {
            // A transfer shows accounts even at Tsize 0, while other operations need Tsize above 0.
            get { return !string.IsNullOrWhiteSpace(DisplayAccountName) && (Tsize > 0 || Operation == (int)OperationType.Transfer); }
        }

        public string DisplayComment
        {
            get { return Comments; }
        }

        public bool CommentVisible
        {
            // Comment, contractor and markers all share the Tsize > 1 rule, so they appear only at
            // the most detailed level.
            get { return !string.IsNullOrWhiteSpace(Comments) && Tsize > 1; }
        }

        public string DisplayContractorName
        {
            get { return ContractorName; }
        }

        public bool ContractorVisible
        {
            // The contractor needs the caller's ContractorVisibleParam, a non-blank name and Tsize
            // above 1.
            get { return ContractorVisibleParam && !string.IsNullOrWhiteSpace(ContractorName) && Tsize > 1; }
        }

        public string DisplayMarkers
        {
            get { return MarkerNameList; }
        }

        public bool MarkersVisible
        {
            get { return !string.IsNullOrWhiteSpace(MarkerNameList) && Tsize > 1; }
        }

        public bool AmountSmalVisible
        {
            // AmountSmalVisible and AmountNormalVisible are exact opposites for any Tsize of 0 or
            // more, so exactly one amount label is shown.
            get { return Tsize == 0; }
        }

        public bool AmountNormalVisible
        {
            get { return Tsize > 0; }
        }

        public string AmountUserFriendly
        {
            get
            {
                // Uses the primary-currency amount when the transaction's currency is the primary
                // one, and the foreign-currency amount otherwise. Both sides follow the Has/Owed
                // choice made by Operation in Amount and AmountCurrency.
                var kwota = PrimaryCurrencyCode == CurrencyCode ? Amount : AmountCurrency;
                // A missing amount is shown as zero, so formatting never sees null.
                if (kwota == null) kwota = 0.0M;
                return kwota.Value.KwotaToString(CurrencyLangId);
            }
        }

        #endregion
        
        #region Event handlers

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            // The null-conditional call skips raising the event when nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Constructors

        public Transaction() {}

        public Transaction(Transaction other) : base(other) {}

        /// <summary>
        /// Copies the stored columns through the base constructor and then assigns every display
        /// field from the arguments. The contractorVisible and planVisible arguments fill the
        /// ...Param fields, which ContractorVisible and PlanVisible then combine with the data.
        /// </summary>
        public Transaction(TransactionEntity otherBase, string accountOwedName, string accountOwedGroupName, 
                string accountHasName, string accountHasGroupName, string categoryName, int? categoryColor, 
                string subCategoryName, int? subCategoryColor, string contractorName, 
                string contractorGroupName, string markerNameList, string currencyCode, string currencyLangId, 
                bool contractorVisible, bool planVisible, string primaryCurrencyCode, 
                int tsize, TreeLevel level, bool canDelete, int childrenCount) : base(otherBase)
        {
            this.AccountOwedName = accountOwedName;
            this.AccountOwedGroupName = accountOwedGroupName;
            this.AccountHasName = accountHasName;
            this.AccountHasGroupName = accountHasGroupName;
            this.CategoryName = categoryName;
            this.CategoryColor = categoryColor;
            this.SubCategoryName = subCategoryName;
            this.SubCategoryColor = subCategoryColor;
            this.ContractorName = contractorName;
            this.ContractorGroupName = contractorGroupName;
            this.MarkerNameList = markerNameList;
            this.CurrencyCode = currencyCode;
            this.CurrencyLangId = currencyLangId;
            this.ContractorVisibleParam = contractorVisible;
            this.PlanVisibleParam = planVisible;
            this.PrimaryCurrencyCode = primaryCurrencyCode;
            // Tsize sets the detail level that the visibility getters and DateSize read.
            this.Tsize = tsize;
            this.Level = level;
            this.CanDelete = canDelete;
            this.ChildrenCount = childrenCount;
        }

        #endregion

        #region Copy method

        /// <summary>
        /// Overwrites this instance in place rather than creating a new one, so a reference already
        /// held by a view keeps pointing at the same object.
        /// </summary>
        public void CopyTransaction(Transaction other)
        {
            // Copies the base entity's stored columns first. The lines below then copy the display
            // fields, so afterwards both layers match other.
            base.Copy(other);

            AccountOwedName = other.AccountOwedName;
            AccountOwedGroupName = other.AccountOwedGroupName;
            AccountHasName = other.AccountHasName;
            AccountHasGroupName = other.AccountHasGroupName;
            CategoryName = other.CategoryName;
            CategoryColor = other.CategoryColor;
            SubCategoryName = other.SubCategoryName;
            SubCategoryColor = other.SubCategoryColor;
            ContractorName = other.ContractorName;
            ContractorGroupName = other.ContractorGroupName;
            MarkerNameList = other.MarkerNameList;
            CurrencyCode = other.CurrencyCode;
            CurrencyLangId = other.CurrencyLangId;
            ContractorVisibleParam = other.ContractorVisibleParam;
            PlanVisibleParam = other.PlanVisibleParam;
            PrimaryCurrencyCode = other.PrimaryCurrencyCode;
            Tsize = other.Tsize;
            Level = other.Level;
            CanDelete = other.CanDelete;
            // Level, CanDelete and ChildrenCount are copied together with the other display
            // fields.
            ChildrenCount = other.ChildrenCount;
        }
        #endregion
    }
}
