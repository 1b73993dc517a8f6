using System.Collections.Generic;
using System.Windows.Input;
using landavik.Mobile.Models;

namespace landavik.Mobile.ViewModels
{
    /// <summary>
    /// Fields behind the properties and commands of SubCategoriesViewModel.cs.
    /// </summary>
    public partial class SubCategoriesViewModel
    {
        private List<ChoiceListItem> _addList;
        private bool _addListVisible;
        private ICommand addCommand;
        private ICommand selectedPageCommand;
    }
}
