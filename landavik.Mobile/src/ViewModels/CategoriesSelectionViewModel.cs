/*
 * Lists categories for selection, optionally narrowed to one OperationType passed in the init
 * parameters under "CategoryType". InitializeViewModel stores the type, CheckFilter applies it
 * after the base filter, and GetEditFormPage forwards it to the edit page.
 */
using landavik.Common.Models;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.ViewModels.BaseViewModels;
using landavik.Mobile.Views;
using evsaNor.Repository.Entities;
using evsaNor.Sync.ConstantValues;
using System;
using Xamarin.Forms;
using CategoryManager = landavik.Common.Managers.DataManagers.CategoryManager;
using ICategoryManager = landavik.Common.Managers.DataManagers.ICategoryManager;

namespace landavik.Mobile.ViewModels
{
    public class CategoriesSelectionViewModel : BaseListViewModel<Category, CategoryEntity, ICategoryManager>
    {
        /// <summary>
        /// Null means no type filter.
        /// </summary>
        public OperationType? CategoryType { get; set; }
        public CategoriesSelectionViewModel()
            : base()
        {

        }

        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            // A missing key or a value that is not an OperationType leaves CategoryType unchanged.
            if (parameters != null
            &&  parameters.TryGetValue("CategoryType", out var paramValue)
            &&  paramValue is OperationType csOperationType)
            {
                CategoryType = csOperationType;
            }

            base.InitializeViewModel(parameters);
        }

        protected override bool CheckFilter(CategoryEntity category)
        {
            var result = base.CheckFilter(category);

            if (result && CategoryType != null)
            {
                // Compares the stored Type byte with the enum's underlying value, so Type 1 passes
                // only when CategoryType casts to 1.
                result = category.Type == (byte)CategoryType;
            }

            return result;
        }

        protected override Page GetEditFormPage(InitParamBundle parameters, Action<CategoryEntity> funcAdded)
        {
            parameters.Add("CategoryType", CategoryType);
            // A Category model under "Entity" is replaced with a CategoryEntity built from it
            // before the page is created.
            if(parameters.TryGetValue("Entity", out var csEntity) && csEntity is Category csCategory)
            {
                var entity = new CategoryEntity(csCategory);

                parameters["Entity"] = entity;
            }

            var page = new CategoryEditFormPage(parameters) { AddedEntityAction = funcAdded };

            return page;
        }
    }
}
