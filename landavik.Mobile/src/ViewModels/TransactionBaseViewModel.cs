/*
 * Base view model for screens that can add a transaction. AddTransactionCommand opens the matching
 * edit page, and when that page reports a save, the result is forwarded to UpdateList. UpdateList
 * does nothing here, and derived view models can override it.
 */
using landavik.Common.Models;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Views;
using System.Windows.Input;
using Xamarin.Forms;
using evsaNor.Repository.Entities;
using evsaNor.Sync.ConstantValues;

namespace landavik.Mobile.ViewModels
{
    public class TransactionBaseViewModel : BaseViewModel
    {
        private ICommand addTransactionCommand;

        public TransactionBaseViewModel() { }

        /// <summary>
        /// Called with the two values that each edit page passes to OnTransSaved.
        /// </summary>
        public virtual void UpdateList(bool bAdd, Transaction trans) { }

        #region Commands

        public ICommand AddTransactionCommand
        {
            get
            {
                if (addTransactionCommand == null)
                {
                    addTransactionCommand = new Command<object>(async (btn) =>
                    {
                        // The command parameter is compared as text: "1" opens an expense form,
                        // "2" an income form, and any other value opens a transfer form.
                        string type = btn.ToString();
                        if (type == "1" || type == "2") // Expense / Income
                        {
                            // The operation type is passed to the page under the key
                            // OperationType, as the name of the OperationType value.
                            TransactionInOutEditFormPage page = new TransactionInOutEditFormPage(
                                new InitParamBundle("OperationType", type == "1" ? OperationType.Expense.ToString() : OperationType.Income.ToString())) { OnTransSaved = TransactionEditPage_TransSaved };
                            await NavigationPushAsync(page);
                        }
                        else // Transfer
                        {
                            TransactionBetweenAccountsEditFormPage page = new TransactionBetweenAccountsEditFormPage(
                                new InitParamBundle("OperationType", OperationType.Transfer.ToString())) { OnTransSaved = TransactionEditPage_TransSaved };
                            await NavigationPushAsync(page);
                        }
                    });
                }
                return addTransactionCommand;
            }
        }

        /// <summary>
        /// Hooked to each page's OnTransSaved so that saves reach the virtual UpdateList of the
        /// concrete view model.
        /// </summary>
        private void TransactionEditPage_TransSaved(bool bAdd, Transaction transactionEntity)
        {
            UpdateList(bAdd, transactionEntity);
        }

        #endregion
    }
}
