/*
 * Code-behind for a page that lists transactions and passes the user's actions to a
 * TransactionsListViewModel created in the constructor. The constructor gives the view model the
 * list control and hands its period command to the period filter. Tapping or selecting a
 * transaction opens an edit form whose save callback updates the list. The view model's message
 * subscriptions end when the page leaves its parent.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using landavik.Common.Models;
using landavik.Mobile.ViewControls;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Models;
using landavik.Mobile.ViewModels;
using Xamarin.Forms;

namespace landavik.Mobile.Views
{
    [DesignTimeVisible(false)]
    public partial class TransactionsListPage
    {
        private readonly TransactionsListViewModel _vm;

        public TransactionsListPage(InitParamBundle parameters = null)
        {
            InitializeComponent();

            _vm = BaseViewModel.CreateBaseViewModel<TransactionsListViewModel>(this, parameters);
            // The view model holds the list control so it can act on cListTrans directly.
            _vm.ctrList = cListTrans;
            PeriodFilterCtr.PeriodChangedCommand = _vm.PeriodChangedCommand;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            PeriodFilterCtr.Appearing();
            _vm.Appearing();
            // LastEditTransaction is set in ShowEditFormPage before navigating, so returning from
            // an edit scrolls back to that item.
            cListTrans.ScrollTo(_vm.LastEditTransaction);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null Parent means the page was removed, so the view model stops receiving
            // messages.
            if (Parent == null)//Is closing
            {
                _vm.UnsubscribeMsg();
            }
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            if (args.SelectedItem is Transaction item)
            {
                await ShowEditFormPage(item);
            }
        }

        private async void TransEdit_Tapped(object sender, EventArgs e)
        {
            if (e is TappedEventArgs ea && ea.Parameter is Transaction item)
            {
                await ShowEditFormPage(item);
            }
        }

        private async Task ShowEditFormPage(Transaction itemToEdit)
        {
            // The edit form reads the transaction wrapped in a TransactionEntity under the
            // "Entity" key.
            var prms = new InitParamBundle("Entity", new evsaNor.Repository.Entities.TransactionEntity(itemToEdit));
            Page vFormPage;
            // Between-account transfers get their own form, and every other operation type uses
            // the in/out form, but both report saves through the same callback.
            if (itemToEdit.Operation != evsaNor.Repository.Entities.Constants.OperationType.t_BetweenAccount)
            {
                vFormPage = new TransactionInOutEditFormPage(prms) {OnTransSaved = TransactionInOutEditFormPage_TransSaved};
            }
            else
            {
                vFormPage = new TransactionBetweenAccountsEditFormPage(prms) { OnTransSaved = TransactionInOutEditFormPage_TransSaved };
            }

            _vm.LastEditTransaction = itemToEdit;
            await _vm.NavigationPushAsync(vFormPage);
        }

        private void TransactionInOutEditFormPage_TransSaved(bool bAdd, Transaction transactionEntity)
        {
            _vm.UpdateList(bAdd, transactionEntity);
        }

        private async void Delete_Clicked(object sender, EventArgs e)
        {
            var ea = e as TappedEventArgs;
            var record = ea.Parameter as Transaction;
            // The transaction is deleted only when the user answers Yes.
            if (await DisplayAlert(AppResources.Deleting, AppResources.TransactionDeleteQuestion, AppResources.BtnYes, AppResources.BtnNo))
            {
                await _vm.DeleteTransaction(record);
            }
        }

        private async void OnParamTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is ChoiceListItem item)
            {
                await _vm.ParamListChanged(item.Value);
            }
        }

        private void Background_Tapped(object sender, EventArgs e)
        {
            // A tap outside the parameter list closes it.
            _vm.ParamListVisible = false; 
        }
    }
}
