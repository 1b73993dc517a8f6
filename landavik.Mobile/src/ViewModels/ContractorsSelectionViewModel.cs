/*
 * Chooses the edit page for the contractor tree: a request flagged "Open4Group" gets a group edit
 * page and any other request gets a contractor edit page. A tree model passed under "Entity" is
 * first replaced in the same bundle by its entity form. ContractorsViewModel adds a two-item add
 * menu, which AddEntityCommand toggles. AddListSelect hides the menu, builds a bundle with
 * "AddEntity" set, adds "Open4Group" for value 0, and pushes the resulting page modally inside a
 * NavigationPage.
 */
using landavik.Common.Managers;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Models;
using landavik.Common.Resources;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Models;
using landavik.Mobile.ViewModels.BaseViewModels;
using landavik.Mobile.Views;
using evsaNor.Repository.Entities;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    /// <summary>
    /// Wybor kontrahentow
    /// </summary>    
    public class ContractorsSelectionViewModel : BaseTreeViewModel<ContractorsGroup, ContractorGroupEntity, IContractorsGroupManager, Contractor, ContractorEntity, IContractorManager>
    {
        public ContractorsSelectionViewModel() : base()
        {

        }
        
        /// <summary>
        /// Changes the passed bundle in place, so the caller's "Entity" entry holds the converted
        /// entity afterwards. funcAdded is attached only to the contractor page and never to the
        /// group page.
        /// </summary>
        protected override Page GetEditFormPage(InitParamBundle parameters, Action<ContractorEntity> funcAdded = null)
        {
            // wybor strony
            if (parameters.TryGetBool("Open4Group", out bool addGroup) && addGroup)
            {
                // proba konwersji z modelu na encje
                if (parameters.TryGetValue("Entity", out object entity) && entity is ContractorsGroup entityGroup)
                {
                    // Only a ContractorsGroup model is converted; a value of any other type under
                    // "Entity" passes through unchanged.
                    var entityGroupDO = new ContractorGroupEntity(entityGroup);
                    parameters["Entity"] = entityGroupDO;
                }

                return new ContractorGroupEditFormPage(parameters);
            }

            // proba konwersji z modelu na encje
            if (parameters.TryGetValue("Entity", out object entity1) && entity1 is Contractor entityContractor)
            {
                // Same conversion for a single Contractor model, reached only when the group flag
                // is missing or false.
                var entityContractorDO = new ContractorEntity(entityContractor);
                parameters["Entity"] = entityContractorDO;
            }

            return new ContractorEditFormPage(parameters)
            {
                AddedEntityAction = funcAdded
            };
        }
    }


    public class ContractorsViewModel : ContractorsSelectionViewModel
    {
        public ContractorsViewModel() : base()
        {

        }

        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            base.InitializeViewModel(parameters);

            // typ
            List<ChoiceListItem> list = new List<ChoiceListItem>
            {
                new ChoiceListItem(){ Value = 0, IconName="GrupaKontrahentow", Name = AppResources.ContractorGroup },
                new ChoiceListItem(){ Value = 1, IconName="Kontrahent", Name = AppResources.Contractor },
            };

            // AddListSelect reads these values: 0 means a group and 1 means a contractor.
            AddList = list;
        }

        public async System.Threading.Tasks.Task AddListSelect(int value)
        {
            // The menu is hidden before navigation, so it is already closed when the modal page
            // returns.
            AddListVisible = false;

            // przekazane parametry
            InitParamBundle parameters = new InitParamBundle("AddEntity", true);

            // Any other value, for example 1, leaves the flag unset and so opens the contractor
            // page.
            if (value == 0) /* grupa */
                parameters.Add("Open4Group", true);

            // No funcAdded is passed, so a contractor page opened from here has no added-entity
            // action.
            var pg = GetEditFormPage(parameters);
            if (pg != null)
                await NavigationPushModalAsync(new NavigationPage(pg)).ConfigureAwait(true);
        }


        /// <summary>
        /// Zawartosc listy dostepnych dodawan
        /// </summary>    
        public List<ChoiceListItem> AddList { get { return _addList; } set { SetProperty(ref _addList, value); } }
        List<ChoiceListItem> _addList;

        /// <summary>
        /// Czy widac liste dostepnych dodawan
        /// </summary>    
        public bool AddListVisible { get { return _addListVisible; } set { SetProperty(ref _addListVisible, value); } }
        bool _addListVisible;


        #region Commands

        /// <summary>
        /// Polecenie dodania nowego wpisu
        /// </summary>
        public ICommand AddEntityCommand
        {
            get
            {
                // Created on first access and cached, so every binding shares one command
                // instance.
                if (addCommand == null)
                    addCommand = new Command(() =>
                    {
                        AddListVisible = !AddListVisible;
                    });
                return addCommand;
            }
        }
        ICommand addCommand;
        #endregion
    }
}
