/*
 * Wraps an account entity as a second-level tree item, holding its group, its own currency and the
 * language id of the primary currency. The constructor decides once whether the account is in a
 * foreign currency by comparing currency names. The balance properties then choose between Balance
 * and BalanceCurrency, and the matching language id, for formatting.
 */
using landavik.Common.ExtensionMethods;
using evsaNor.Repository.Entities;

namespace landavik.Common.Models
{
    public class Account : AccountEntity, IEntityModel, IF4FTreeViewItem
    {
        /// <summary>
        /// Stays empty when no primary currency is passed, so FormattedBalance then formats with an
        /// empty language id.
        /// </summary>
        private readonly string primaryCurrencyLang = string.Empty;

        public Account(AccountEntity otherBase, AccountGroup accountGroup, Currency currency, CurrencyEntity primaryCurrency) : base(otherBase)
        {
            AccountGroup = accountGroup;
            Currency = currency;
            if (primaryCurrency != null)
                primaryCurrencyLang = primaryCurrency.LangId;

            // Names are compared, not objects: a currency named EUR with primary PLN gives true,
            // while equal names or two nulls give false.
            IsCurrency = Currency?.Name != primaryCurrency?.Name;
            Level = TreeLevel.Second;
        }

        public string FriendlyName => Name;
        public bool IsActive => Active == 1;
        public bool IsAvailable => Availability == 1;

        public AccountGroup AccountGroup { get; protected set; }
        public Currency Currency { get; protected set; }
        public bool IsCurrency { get; protected set; }
        public string FormattedBalance => Balance.KwotaToString(primaryCurrencyLang);
        public string FormattedBalanceCurrency
        {
            get
            {
                decimal balance;
                string lang;
                if (IsCurrency)
                {
                    balance = BalanceCurrency;
                    lang = Currency?.LangId;
                }
                else
                {
                    balance = Balance;
                    lang = primaryCurrencyLang;
                }

                return balance.KwotaToString(lang);
            }
        }

        public decimal BalanceSign
        {
            get
            {
                if (IsCurrency)
                    return BalanceCurrency;

                return Balance;
            }
        }

        public TreeLevel Level { get; set; }
        public bool CanDelete { get; set; }
        public int ChildrenCount { get; set; }
    }
}
