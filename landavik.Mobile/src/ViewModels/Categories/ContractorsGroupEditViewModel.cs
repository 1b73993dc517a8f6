/*
 * Edit screen for contractor groups. It keeps all of the base add/edit, validation and save
 * behaviour and only sets a title that depends on whether a group is being added or edited.
 */
using landavik.Common;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Models;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.ViewModels.BaseViewModels;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels.Categories
{
    public class ContractorsGroupEditViewModel : BaseEditEntityViewModel<ContractorGroupEntity, IContractorsGroupManager>
    {
        public ContractorsGroupEditViewModel()
        {
        }

        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            base.InitializeViewModel(parameters);
            this.Title = this.IsAdd ? AppResources.NewContractorGroup : AppResources.EditContractorGroup;
        }
    }
}
