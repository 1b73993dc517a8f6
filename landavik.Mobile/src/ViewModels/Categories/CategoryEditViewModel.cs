/*
 * Edit screen for categories. It reads an optional operation type from the bundle so new
 * categories receive that type, then keeps a type picker and a color in sync with the entity. The
 * picker offers Expense and Income, and choosing an item writes its Id into Entity.Type as a byte.
 * Colors are stored as an ARGB int in Entity.CatColor. SetColor sets an explicit,
 * repository-default or random color and raises notifications for the derived CatColor and
 * ColorName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using landavik.Common;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Models;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.ViewModels.BaseViewModels;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Sync.ConstantValues;
using Xamarin.Forms;
using ListViewColors;

namespace landavik.Mobile.ViewModels.Categories
{
    public class CategoryEditViewModel : BaseEditEntityViewModel<CategoryEntity, ICategoryManager>
    {
        #region Fields

        /// <summary>
        /// Operation type from the "CategoryType" bundle entry; when null, the type of a new
        /// category is left as created.
        /// </summary>
        private OperationType? _categoryType=null;

        private List<IdNamePair2> _categoryTypesList;

        private IdNamePair2 _selectedCategoryType;
        private bool _selectColorVisible;

        #endregion Fields

        #region Constructors

        public CategoryEditViewModel()
        {
        }

        #endregion Constructors

        #region Methods

        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            // Read before the base call so the value is ready if InitNewEntity runs during base
            // initialization.
            if (parameters != null && parameters.TryGetValue("CategoryType", out object categoryTypeValue))
            {
                if (categoryTypeValue is OperationType operationType)
                {
                    _categoryType = operationType;
                }
            }

            base.InitializeViewModel(parameters);
            // Uses IsAdd, so it must come after the base call rather than before it.
            this.Title = this.IsAdd ? AppResources.NewCategory : AppResources.EditCategory;
        }

        protected override void InitializeData(InitParamBundle parameters)
        {
            base.InitializeData(parameters);
            // Selects the picker item whose Id equals the entity's type. With no match the
            // selection is null, and the setter then leaves Entity.Type unchanged.
            this.SelectedCategoryType = this.CategoryTypesList.FirstOrDefault(p => p.Id == this.Entity.Type);
            // CatColor and ColorName are computed from the entity, so they are re-announced once
            // the entity is set.
            this.OnPropertyChanged("CatColor");
            this.OnPropertyChanged("ColorName");
        }

        public override CategoryEntity InitNewEntity(CategoryEntity entity)
        {
            if (_categoryType != null)
                entity.Type =(byte) _categoryType;

            return entity;
        }

        #endregion Methods

        #region Properties

        public List<IdNamePair2> CategoryTypesList
        {
            get
            {
                // Built on first access and reused afterwards; the order is Expense, then Income.
                if (_categoryTypesList == null)
                {
                    _categoryTypesList = new List<IdNamePair2>()
                    {
                        new IdNamePair2{ Id=(int)OperationType.Expense, Name=AppResources.TransactionsActionSheet_Expense},
                        new IdNamePair2{ Id=(int)OperationType.Income, Name=AppResources.TransactionsActionSheet_Income},
                    };
                }
                return _categoryTypesList;
            }
        }
        public IdNamePair2 SelectedCategoryType
        {
            get => this._selectedCategoryType;
            set
            {
                // Writes through to the entity before notifying, so Entity.Type follows every
                // non-null selection.
                if (this.Entity != null && value != null)
                    this.Entity.Type = (byte)value.Id;
                SetProperty(ref this._selectedCategoryType, value);
            }
        }

        public Xamarin.Forms.Color CatColor
        {
            get
            {
                if (this.Entity == null || !this.Entity.CatColor.HasValue)
                    return Color.Transparent;
                // The stored signed int is reinterpreted as a uint ARGB value; for example,
                // -16777216 (0xFF000000) gives opaque black.
                return Color.FromUint((uint)this.Entity.CatColor.Value);
            }
        }
        public String ColorName
        {
            get
            {
                if (this.Entity == null || !this.Entity.CatColor.HasValue)
                    return AppResources.Empty;
                return NamedColorList.GetNameByColor(this.Entity.CatColor.Value);
            }
        }
        public bool SelectColorVisible
        {
            get => _selectColorVisible;
            set => SetProperty(ref _selectColorVisible, value);
        }

        /// <summary>
        /// A null color means reset. The repository's default for the entity's type and name is
        /// tried first, and a random color is used if none exists.
        /// </summary>
        public void SetColor(NamedColor color)
        {
            if (this.Entity != null)
            {
                int? newColor;
                if (color != null)
                {
                    newColor = color.GetArgb();
                }
                else
                {
                    newColor = this._dataManager.GetColorDeflaut(this.Entity.Type, this.Entity.Name);
                    if (!newColor.HasValue)
                    {
                        var rnd = new Random();
                        // Each channel is drawn from 1..254 because Random.Next's upper bound is
                        // exclusive. The three-argument FromArgb sets alpha to 255, so the color
                        // is opaque.
                        newColor = System.Drawing.Color.FromArgb(rnd.Next(1, 255), rnd.Next(1, 255), rnd.Next(1, 255)).ToArgb();
                    }

                }

                // The color is written to the entity first, so the two notifications below read
                // the new value.
                this.Entity.CatColor = newColor;
                this.OnPropertyChanged("CatColor");
                this.OnPropertyChanged("ColorName");
            }

        }

        #endregion Properties

        #region Fields
        /// <summary>
        /// A new Command is created on every read of this property; running it only shows the color
        /// selector.
        /// </summary>
        public ICommand ChangeColorCommand =>
           new Xamarin.Forms.Command(() =>
           {
               this.SelectColorVisible = true;

           });



        #endregion Fields
    }
}
