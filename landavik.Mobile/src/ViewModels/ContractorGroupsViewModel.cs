/*
 * Lists contractor groups and opens an edit page for one, passing the page a callback for newly
 * added entities. ContractorGroupsViewModel adds nothing to the selection model it inherits.
 */
using landavik.Common.ViewModels;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Models;
using landavik.Common.ViewModels.Base;
using evsaNor.Repository.Entities;
using landavik.Mobile.ViewModels.BaseViewModels;
using Xamarin.Forms;
using landavik.Mobile.Views;

namespace landavik.Mobile.ViewModels
{
    public class ContractorGroupsSelectionViewModel : BaseListViewModel<ContractorsGroup, ContractorGroupEntity, IContractorsGroupManager>
    {
        public ContractorGroupsSelectionViewModel()
        { }

        #region Abstract methods
        /// <summary>
        /// A ContractorsGroup stored under "Entity" is replaced in the caller's bundle by a
        /// ContractorGroupEntity built from it, so the page receives the entity type. Other values
        /// pass through unchanged.
        /// </summary>
        protected override Page GetEditFormPage(InitParamBundle parameters, System.Action<ContractorGroupEntity> funcAdded)
        {
            if (parameters.TryGetValue("Entity", out object val))
            {
                if (val is ContractorsGroup group)
                {
                    parameters["Entity"] = new ContractorGroupEntity(group);
                }
            }

            return new ContractorGroupEditFormPage(parameters) { AddedEntityAction = funcAdded };
        }


        #endregion Abstract methods
    }

    public class ContractorGroupsViewModel : ContractorGroupsSelectionViewModel
    {
        public ContractorGroupsViewModel()
        { }
    }

}
