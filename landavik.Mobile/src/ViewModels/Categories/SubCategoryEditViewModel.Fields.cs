using System.Windows.Input;
using landavik.Common.Managers.DataManagers;
using evsaNor.Repository.Entities;
using evsaNor.Sync.ConstantValues;

namespace landavik.Mobile.ViewModels.Categories
{
    /// <summary>
    /// Fields behind the properties and commands of SubCategoryEditViewModel.cs.
    /// </summary>
    public partial class SubCategoryEditViewModel
    {
        private readonly ICategoryManager _categoryManager;
        /// <summary>
        /// Expense/income type passed as "CategoryType"; null when the form was opened without it.
        /// </summary>
        private OperationType? _categoryType;
        private CategoryEntity _selectedCategory;
        private bool _selectColorVisible;
        private ICommand categoryTapCommand;
        private ICommand changeColorCommand;
    }
}
