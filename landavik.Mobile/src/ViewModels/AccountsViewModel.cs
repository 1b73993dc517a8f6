/*
 * Extends the account list with a total of the loaded accounts' Balance values. The total is
 * formatted using the primary currency's LangId.
 */
using landavik.Common.ExtensionMethods;
using landavik.Common.Managers.DataManagers;
using System.Linq;

namespace landavik.Mobile.ViewModels
{
    public class AccountsViewModel : AccountsSelectionViewModel
    {
        private readonly ICurrencyManager _currencyManager;
        public AccountsViewModel()
        {
            _currencyManager = Common.AFContainer.CurrencyManager;
        }
        protected override void LoadData()
        {
            base.LoadData();
            // The total is recomputed after every base load. Both properties are notified by hand
            // because Summary only reads the backing field.
            summary = EntitiesList.Sum(p => p.Balance);
            OnPropertyChanged(nameof(Summary));
            OnPropertyChanged(nameof(FormattedSummary));
        }

        private decimal summary;
        public decimal Summary { get { return summary; } }

        public string FormattedSummary
        {
            get
            {
                // When there is no primary currency, ?. yields a null langId for KwotaToString.
                var langId = _currencyManager.GetPrimaryCurrency()?.LangId;
                return summary.KwotaToString(langId);
            }
        }
    }
}
