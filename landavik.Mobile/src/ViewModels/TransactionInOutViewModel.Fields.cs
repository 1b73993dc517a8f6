using landavik.Common.Managers.DataManagers;

namespace landavik.Mobile.ViewModels
{
    /// <summary>
    /// Field of TransactionInOutViewModel.cs that the subcategory lookups use.
    /// </summary>
    public partial class TransactionInOutViewModel
    {
        private readonly ISubCategoryManager _subCategoryManager;
    }
}
