/*
 * Manages the category/subcategory screen. It starts on expenses and offers a two-item add menu.
 * AddEntityCommand toggles that menu. AddListSelect hides it and opens a modal form: the category
 * form for value 0, the subcategory form for anything else, both built by the inherited
 * GetEditFormPage. SelectedPageCommand switches the operation type by tab and reloads the tree
 * only when the type changes.
 */
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Models;
using landavik.Mobile.ViewModels.Categories;
using landavik.Mobile.Views;
using evsaNor.Repository.Entities;
using evsaNor.Sync.ConstantValues;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    public partial class SubCategoriesViewModel : SubCategoriesSelectionViewModel
    {
        public SubCategoriesViewModel()
            : base()
        {
            CategoryType = OperationType.Expense;
        }

        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            base.InitializeViewModel(parameters);

            // The Value of each item is what AddListSelect receives: 0 adds a category, 1 adds a
            // subcategory.
            var addList = new List<ChoiceListItem>()
            {
                new ChoiceListItem{ Value = 0, IconName = "Categories", Name = AppResources.Category },
                new ChoiceListItem{ Value = 1, IconName = "Subcategories", Name = AppResources.Subcategory }
            };
            AddList = addList;
        }

        /// <summary>
        /// Выбор списка добавления для доходов/расходов
        /// </summary>
        public async Task AddListSelect(int value)
        {
            // The menu is hidden before navigation, so it is closed when the user returns.
            AddListVisible = false;
            var bundle = new InitParamBundle("AddEntity", true);
            // Any value other than 0, not only 1, leads to the subcategory form because Open4Group
            // is then absent.
            if (value == 0)
            {
                bundle.Add("Open4Group", true);
            }

            // The bundle has no "Entity" key, so GetEditFormPage performs no conversion and only
            // adds CategoryType to it.
            var page = GetEditFormPage(bundle);
            if (page != null)
            {
                // The form is wrapped in a NavigationPage so the modal has its own navigation
                // stack and bar.
                await NavigationPushModalAsync(new NavigationPage(page));
            }
        }

        /// <summary>
        /// Список добавления
        /// </summary>
        public List<ChoiceListItem> AddList
        {
            get { return _addList; }
            set { SetProperty(ref _addList, value); }
        }

        /// <summary>
        /// Список добавления видимый
        /// </summary>
        public bool AddListVisible
        {
            get { return _addListVisible; }
            set { SetProperty(ref _addListVisible, value); }
        }

        public ICommand SelectedPageCommand
        {
            get
            {
                if (selectedPageCommand == null)
                {
                    selectedPageCommand = new Command(
                        async (p) =>
                        {
                            if (p is int pos)
                            {
                                // Value is safe because the constructor sets CategoryType;
                                // positions other than 0 and 1 keep the current type and skip the
                                // reload.
                                var otype = CategoryType.Value;
                                switch (pos)
                                {
                                    case 0: otype = OperationType.Expense; break;
                                    case 1: otype = OperationType.Income; break;
                                }
                                if (otype != CategoryType)
                                {
                                    CategoryType = otype;
                                    await ReloadData();
                                }
                            }
                        });
                }
                return selectedPageCommand;
            }
        }

        public ICommand AddEntityCommand
        {
            get
            {
                if (addCommand == null)
                    addCommand = new Command(() =>
                    {
                        // The same command both opens and closes the add menu.
                        AddListVisible = !AddListVisible;
                    });
                return addCommand;
            }
        }
    }
}
