/*
 * Offers currencies for selection through the shared list base and overrides only the sort order.
 */
using landavik.Common.Managers;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Models;
using landavik.Mobile.ViewModels.BaseViewModels;
using landavik.Mobile.Views;
using evsaNor.Repository.Entities;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    /// <summary>
    /// Wybor walut
    /// </summary>    
    public class CurrencySelectionViewModel : BaseListViewModel<Currency, CurrencyEntity, ICurrencyManager>
    {
        public CurrencySelectionViewModel() : base()
        {

        }

        /// <summary>
        /// Sortowanie
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        protected override IEnumerable<Currency> Sort(IEnumerable<Currency> entities)
        {
            // Sorts ascending by Order, with ties broken by FriendlyName. For example, (2,B),
            // (1,C) and (1,A) come out as (1,A), (1,C), (2,B).
            return entities.OrderBy(s => s.Order).ThenBy(s => s.FriendlyName);
        }
    }
}
