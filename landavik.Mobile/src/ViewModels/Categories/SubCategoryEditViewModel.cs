/*
 * Edits one subcategory. It takes the operation type from the init parameters, loads the entity's
 * parent category, and requires a category before validation passes. It also manages the
 * subcategory's own colour. The SelectedCategory setter copies the chosen category's id into
 * Entity.CategoryId, so a pick made on the category selection page updates the entity directly.
 * CatColor and ColorName are computed from Entity and have no setters, so InitializeData and
 * SetColor raise their change notifications by hand.
 */
using landavik.Common;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Models;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.ViewModels.BaseViewModels;
using landavik.Mobile.Views;
using evsaNor.Repository.Entities;
using evsaNor.Sync.ConstantValues;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels.Categories
{
    public partial class SubCategoryEditViewModel : BaseEditEntityViewModel<SubCategoryEntity, ISubCategoryManager>
    {
        public SubCategoryEditViewModel()
            : base()
        {
            _categoryManager = AFContainer.CategoryManager;
        }

        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            if (parameters != null)
            {
                // Only a value of type OperationType is accepted; a missing key or a value of
                // another type leaves _categoryType as it was.
                if (parameters.TryGetValue("CategoryType", out object objectValue))
                {
                    if (objectValue is OperationType value)
                    {
                        _categoryType = value;
                    }
                }
            }

            base.InitializeViewModel(parameters);
            // IsAdd is read after the base call, so whatever the base initialization sets from the
            // parameters is already in effect.
            Title = IsAdd ? AppResources.NewSubcategory : AppResources.EditSubcategory;
        }

        protected override void InitializeData(InitParamBundle parameters)
        {
            base.InitializeData(parameters);
            // Going through the setter writes the same id back into Entity.CategoryId; if no
            // category is found, the selection is null and Validate later rejects the form.
            SelectedCategory = _categoryManager.GetEntityById(Entity.CategoryId);

            // Both properties are derived from Entity, so bindings must be told to re-read them
            // once the base has loaded the entity.
            OnPropertyChanged("CatColor");
            OnPropertyChanged("ColorName");
        }

        public override bool Validate(out string msg)
        {
            bool result = base.Validate(out msg);

            // The category check runs only after base validation passed, so a base message is kept
            // and the popup appears only for the missing-category case.
            if (result && SelectedCategory == null)
            {
                msg = AppResources.ERR_CategoryNotSelected;
                result = false;
                AFContainer.PopupService.ShowInformation(AppResources.GarbeLia, msg, AppResources.OK);
            }
            return result;
        }

        /// <summary>
        /// Выбранная категория
        /// </summary>
        public CategoryEntity SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                // A null value clears the selection but leaves Entity.CategoryId unchanged.
                if (Entity != null && value != null)
                {
                    Entity.CategoryId = value.Id;
                }
                SetProperty(ref _selectedCategory, value);
            }
        }

        /// <summary>
        /// Цвет для категории
        /// </summary>
        public Color CatColor
        {
            get
            {
                var result = Color.Transparent;
                if (Entity != null)
                {
                    // The subcategory's own colour wins, then the parent category's colour, then
                    // Transparent.
                    if (Entity.SubcatColor.HasValue)
                    {
                        result = Color.FromUint((uint)Entity.SubcatColor);
                    }
                    else
                    {
                        // The parent is looked up by the current Entity.CategoryId on every read,
                        // not taken from SelectedCategory.
                        var cat = AFContainer.CategoryManager.GetEntityById(Entity.CategoryId);
                        var iCol = cat?.CatColor;
                        if (iCol.HasValue)
                        {
                            result = Color.FromUint((uint)iCol);
                        }
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Имя цвета для категории
        /// </summary>
        public string ColorName
        {
            get
            {
                // Without an own colour the generic label is shown, even when CatColor displays an
                // inherited parent colour.
                if (Entity == null || !Entity.SubcatColor.HasValue)
                {
                    return AppResources.CategoryColor;
                }
                return ListViewColors.NamedColorList.GetNameByColor((int)Entity.SubcatColor);
            }
        }

        /// <summary>
        /// Показывать список цветов
        /// </summary>
        public bool SelectColorVisible
        {
            get { return _selectColorVisible; }
            set { SetProperty(ref _selectColorVisible, value); }
        }

        /// <summary>
        /// Выбрана позиция списка цветов - заполняем данные
        /// </summary>
        /// <param name="color"></param>
        public void SetColor(ListViewColors.NamedColor color)
        {
            if (Entity != null)
            {
                // A null colour clears the own colour, so CatColor falls back to the parent
                // category's colour.
                Entity.SubcatColor = color?.GetArgb();
                OnPropertyChanged("CatColor");
                OnPropertyChanged("ColorName");
            }
        }

        public ICommand CategoryTapCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                if (categoryTapCommand == null)
                    categoryTapCommand = new Command(async () =>
                    {
                        CategoriesSelectionPage page = new CategoriesSelectionPage(new InitParamBundle("CategoryType", _categoryType));
                        await NavigationPushAsync(page);
                        // The callback is attached after the push completes; the chosen category
                        // then arrives through Page_SelectCategory.
                        page.SelectEntityAction = Page_SelectCategory;
                    });

                return categoryTapCommand;
            }
        }

        private void Page_SelectCategory(CategoryEntity categoryEntity)
        {
            SelectedCategory = categoryEntity;
        }

        public ICommand ChangeColorCommand
        {
            get
            {
                if (changeColorCommand == null)
                    changeColorCommand = new Command(() =>
                    {
                        // This only shows the colour list; the choice itself is applied by
                        // SetColor.
                        SelectColorVisible = true;
                    });

                return changeColorCommand;
            }
        }
    }
}
