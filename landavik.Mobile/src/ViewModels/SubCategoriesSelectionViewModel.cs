/*
 * Shows categories as parents with their subcategories as children, optionally limited to one
 * operation type. It also builds the edit page for whichever level is being added or edited. The
 * operation type comes from the init parameters and is passed on to every edit page it creates.
 * Tree items are converted into repository entities before a page receives them.
 */
using landavik.Common;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Models;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Models;
using landavik.Mobile.ViewModels.BaseViewModels;
using landavik.Mobile.ViewModels.Categories;
using landavik.Mobile.Views;
using evsaNor.Repository.Entities;
using evsaNor.Sync.ConstantValues;
using System;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    public class SubCategoriesSelectionViewModel : BaseTreeViewModel<Category, CategoryEntity, ICategoryManager, SubCategory, SubCategoryEntity, ISubCategoryManager>
    {
        public OperationType? CategoryType { get; set; }
        public SubCategoriesSelectionViewModel()
            : base()
        {
        }

        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            if (parameters != null)
            {
                if (parameters.TryGetValue("CategoryType", out object objectValue))
                {
                    if (objectValue is OperationType value)
                    {
                        CategoryType = value;
                    }
                }
            }

            base.InitializeViewModel(parameters);
        }

        protected override bool ParentCheckFilter(CategoryEntity category)
        {
            bool result = base.ParentCheckFilter(category);
            // A null CategoryType means no type filter; otherwise the category's stored byte must
            // equal the operation type, e.g. an income category is hidden while Expense is
            // selected.
            if (result && CategoryType != null)
            {
                result = category.Type == (byte)CategoryType;
            }
            return result;
        }

        protected override Page GetEditFormPage(InitParamBundle parameters, Action<SubCategoryEntity> funcAdded = null)
        {
            // Open4Group set to true opens the category form; a missing or false flag falls
            // through to the subcategory form.
            if (parameters.TryGetBool("Open4Group", out bool open4Group))
            {
                if (open4Group)
                {
                    parameters.Add("CategoryType", CategoryType);
                    if (parameters.TryGetValue("Entity", out object objEnt))
                    {
                        if (objEnt is Category ent)
                        {
                            // The tree model is replaced by a CategoryEntity built from it, so the
                            // form receives the repository type.
                            var entity = new CategoryEntity(ent);
                            parameters["Entity"] = entity;
                        }
                    }
                    var catPage = new CategoryEditFormPage(parameters);
                    return catPage;
                }
            }
            parameters.Add("CategoryType", CategoryType);
            if (parameters.TryGetValue("Entity", out object objEnt2))
            {
                if (objEnt2 is SubCategory ent2)
                {
                    var entity = new SubCategoryEntity(ent2);
                    parameters["Entity"] = entity;
                }
            }
            // Only the subcategory page receives funcAdded as its AddedEntityAction.
            var page = new SubCategoryEditFormPage(parameters)
            {
                AddedEntityAction = funcAdded
            };
            return page;
        }
    }
}
