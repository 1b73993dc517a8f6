/*
 * Additional transaction filter made of optional amount bounds, text criteria, and include flags
 * for the plan/executed states and the income/expense/transaction kinds. A new instance starts
 * with every include flag on, which IsDefaultValue treats as no filtering. The copy constructor
 * duplicates every field.
 */
namespace evsaNor.Repository.Types
{
    public class TransactionFilterInfo
    {
        public decimal? AmountFrom { get; set; }
        public decimal? AmountTo { get; set; }
        public string ContractorName { get; set; }
        public string AccountName { get; set; }
        public string CategoryName { get; set; }
        public string SubCategoryName { get; set; }
        public string Comments { get; set; }
        public string Markers { get; set; }

        public bool IsPlan { get; set; }
        public bool IsExecuted { get; set; }

        public bool IsIncomes { get; set; }
        public bool IsExpences { get; set; }
        public bool IsTransactions { get; set; }

        //konstruktor
        public TransactionFilterInfo()
        {
            // With all flags true, a fresh filter excludes nothing.
            IsPlan = IsExecuted = true;
            IsIncomes = IsExpences = IsTransactions = true;
        }
        public TransactionFilterInfo(TransactionFilterInfo o)
        {
            AmountFrom = o.AmountFrom;
            AmountTo = o.AmountTo;
            ContractorName = o.ContractorName; 
            AccountName = o.AccountName; 
            CategoryName = o.CategoryName;
            SubCategoryName = o.SubCategoryName;
            Comments = o.Comments;
            Markers = o.Markers;
        
            IsPlan = o.IsPlan;
            IsExecuted = o.IsExecuted;

            IsIncomes = o.IsIncomes;
            IsExpences = o.IsExpences;
            IsTransactions = o.IsTransactions;
        }
        
        /// <summary>
        /// Returns true when there is no amount bound, every text is null or empty, and every flag
        /// is set. Passing false ignores the three kind flags. For example, with only IsIncomes
        /// false, IsDefaultValue() returns false and IsDefaultValue(false) returns true.
        /// </summary>
        public bool IsDefaultValue(bool bOperations = true)
        {
            return !(AmountFrom.HasValue
                        || AmountTo.HasValue
                        || !string.IsNullOrEmpty(ContractorName)
                        || !string.IsNullOrEmpty(AccountName)
                        || !string.IsNullOrEmpty(CategoryName)
                        || !string.IsNullOrEmpty(SubCategoryName)
                        || !string.IsNullOrEmpty(Comments)
                        || !string.IsNullOrEmpty(Markers)
                        || !IsPlan
                        || !IsExecuted
                        || bOperations && (!IsIncomes || !IsExpences || !IsTransactions));
        }
    }
}
