/*
 * Lists accounts for picking, ordered by group order, then by the account's own order number, then
 * by name. It can hide one account whose id arrives as the "AccountIdToAvoid" parameter. Before
 * opening the edit form it converts an account model parameter into an AccountEntity.
 */
using landavik.Common;
using landavik.Common.Managers.DataManagers;
using landavik.Mobile.Views;
using evsaNor.Repository.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    public class AccountsSelectionViewModel : BaseViewModels.BaseListViewModel<Common.Models.Account, AccountEntity, IAccountManager>
    {
        /// <summary>
        /// A null value means no account is excluded.
        /// </summary>
        private Guid? AccountIdToAvoid;

        public AccountsSelectionViewModel() { }
        public override void InitializeViewModel(Common.ViewModels.Base.InitParamBundle parameters = null)
        {
            // The id is read before the base initialization runs, so the exclusion is already set
            // for any filtering that initialization performs.
            if (parameters != null && parameters.TryGetGuid("AccountIdToAvoid", out Guid accountIdToAvoid))
            {
                AccountIdToAvoid = accountIdToAvoid;
            }
            base.InitializeViewModel(parameters);
        }

        protected override IEnumerable<Common.Models.Account> Sort(IEnumerable<Common.Models.Account> entities)
        {
            // For example, accounts in a group with Order 1 come before any in a group with Order
            // 2. Within one group, OrderNumber decides, and equal OrderNumbers fall back to
            // alphabetical Name.
            return entities.OrderBy(s => s.AccountGroup.Order)
                .ThenBy(s => s.OrderNumber)
                .ThenBy(s => s.Name);
        }

        protected override bool CheckFilter(AccountEntity account)
        {
            bool result = base.CheckFilter(account);
            if (result && AccountIdToAvoid != null)
            {
                // Only the single matching id is dropped, and only after the base filter has
                // accepted the account.
                result = account.Id != AccountIdToAvoid.Value;
            }
            return result;
        }

        protected override Page GetEditFormPage(Common.ViewModels.Base.InitParamBundle parameters, Action<AccountEntity> funcAdded)
        {
            if (parameters.TryGetValue("Entity", out object value))
            {
                var entity = value as Common.Models.Account;
                if (entity != null)
                {
                    var account = new AccountEntity(entity);
                    // The model under "Entity" is replaced with an AccountEntity built from it, so
                    // the edit form receives the entity type. Any other value under that key is
                    // passed on unchanged.
                    parameters["Entity"] = account;
                }
            }
            return new AccountEditFormPage(parameters) { AddedEntityAction = funcAdded };
        }
    }
}
