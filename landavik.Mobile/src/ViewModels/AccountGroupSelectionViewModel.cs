/*
 * Lists account groups for picking, titled from AppResources and ordered ascending by each group's
 * Order value.
 */
using landavik.Common.Managers.DataManagers;
using evsaNor.Repository.Entities;
using System.Collections.Generic;
using System.Linq;

namespace landavik.Mobile.ViewModels
{
    public class AccountGroupSelectionViewModel : BaseViewModels.BaseListViewModel<Common.Models.AccountGroup, AccountGroupEntity, IAccountsGroupManager>
    {
        public AccountGroupSelectionViewModel()
        {
            Title = AppResources.AccountGroups;
        }
        protected override IEnumerable<Common.Models.AccountGroup> Sort(IEnumerable<Common.Models.AccountGroup> entities)
        {
            return entities.OrderBy(s => s.Order);
        }
    }
}
