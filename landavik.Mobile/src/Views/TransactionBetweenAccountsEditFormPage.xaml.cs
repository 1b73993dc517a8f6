/*
 * Edits a transfer between accounts by handing all work to a view model built from this page and
 * the init parameters. The OnTransSaved property reads and writes the view model's own callback,
 * so it is usable only after construction. Save closes the page only after validation passes and
 * changes are saved; cancel closes it without saving.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using landavik.Common.Controls;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Tools;
using landavik.Mobile.ViewControls;
using landavik.Mobile.ViewModels;
using landavik.Common.Enums;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionBetweenAccountsEditFormPage : landavik.Common.Views.LANDAVIKContentPageBase
    {
        /// <summary>
        /// Set once in the constructor; every handler and OnTransSaved go through it.
        /// </summary>
        private readonly TransactionBetweenAccountsViewModel _vm;

        public Action<bool, Common.Models.Transaction> OnTransSaved
        {
            get { return _vm.OnTransSaved; }
            set { _vm.OnTransSaved = value; }
        }

        public TransactionBetweenAccountsEditFormPage(InitParamBundle parameters)
        {
            InitializeComponent();
            _vm = BaseViewModel.CreateBaseViewModel<TransactionBetweenAccountsViewModel>(this, parameters);
        }

        async void SaveTransaction_Clicked(object sender, EventArgs e)
        {
            string err;
            // On failed validation the error text is ignored and the page stays open unsaved.
            if (_vm.Validate(out err))
            {
                await _vm.SaveChanges();
                // Runs only after SaveChanges completes, so the page never closes mid-save.
                await _vm.NavigationPopAsync();
            }
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            await _vm.NavigationPopAsync();
        }

        private void DocumentImage_Tapped(object sender, EventArgs e)
        {
            // Tapping the document image starts a photo action for a receipt.
            _vm.PhotoAction(DocumentTypesEnum.Receipt, false);
        }
    }
}
