/*
 * Edit screen for contractors that adds a required contractor group on top of the base name rule.
 * When data is initialized, the group is looked up by the entity's GroupId. The user can replace
 * it by opening a group selection page, whose callback sets SelectedContractorGroup. That setter
 * copies the group's Id into Entity.GroupId.
 */
using System;
using System.Windows.Input;
using landavik.Common;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Models;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.ViewModels.BaseViewModels;
using landavik.Mobile.Views;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels.Categories
{
    public class ContractorEditViewModel : BaseEditEntityViewModel<ContractorEntity, IContractorManager>
    {
        readonly IContractorsGroupManager contractorsGroupManager;
        private ContractorGroupEntity _selectedContractorGroup;

        public ContractorEditViewModel()
        {
            // Taken from the container in the constructor, so it is available before any
            // initialization runs.
            contractorsGroupManager = AFContainer.ContractorsGroupManager;
        }

        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            base.InitializeViewModel(parameters);
            this.Title = this.IsAdd ? AppResources.NewContractor : AppResources.EditContractor;
        }

        protected override void InitializeData(InitParamBundle parameters)
        {
            base.InitializeData(parameters);

            // Relies on the base having set Entity. If the lookup yields null, Validate later
            // rejects the save.
            this.SelectedContractorGroup = contractorsGroupManager.GetEntityById(Entity.GroupId);
        }


        public override bool Validate(out string msg)
        {
            var ret = base.Validate(out msg);
            // The group check runs only when the base checks passed, so an empty name and a
            // missing group never both raise a popup here.
            if (ret)
            {
                if (this.SelectedContractorGroup == null)
                {
                    msg = AppResources.ERR_ChooseContractorGroup;
                    ret = false;  AFContainer.PopupService.ShowInformation(AppResources.Fin4Family, msg, AppResources.OK);// show msg  
                }
            }
            return ret;
        }


        #region Properties
        public ContractorGroupEntity SelectedContractorGroup
        {
            get => _selectedContractorGroup;
            set
            {
                _selectedContractorGroup = value;
                // Entity must be non-null here; the group Id is copied only when a group is set.
                if (value != null)
                    this.Entity.GroupId = value.Id;
                OnPropertyChanged(nameof(SelectedContractorGroup));
            }
        }

        #endregion Properties

        #region Commands

        private ICommand contractorGroupTapCommand;

        public ICommand ContractorGroupTapCommand =>
            contractorGroupTapCommand ?? (contractorGroupTapCommand = new Command(async () =>
            {
                var page = new ContractorGroupsSelectionPage();

                await this.NavigationPushAsync(page);
                // The callback is attached after the push completes; Page_ContractorGroup receives
                // the chosen group through it.
                page.SelectEntityAction = this.Page_ContractorGroup;


            }));

        void Page_ContractorGroup(ContractorGroupEntity contractorGroupEntity)
        {
            this.SelectedContractorGroup = contractorGroupEntity;
        }
        #endregion Commands
    }
}
