/*
 * Lists categories, starting on expenses. SelectedPageCommand switches between expense and income
 * by tab index and reloads data only when the type actually changes.
 */
using landavik.Mobile.ViewModels.BaseViewModels;
using evsaNor.Repository.Entities;
using evsaNor.Sync.ConstantValues;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    public class CategoriesViewModel : CategoriesSelectionViewModel
    {
        private ICommand selectedPageCommand;
        public CategoriesViewModel()
        {
            CategoryType = OperationType.Expense;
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
                                // Value is safe here because the constructor sets CategoryType. A
                                // position other than 0 or 1 keeps the current type, so no reload
                                // happens.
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
    }
}
