/*
 * Code-behind for a page that edits an in/out transaction; a view model created in the constructor
 * holds the state, and every handler forwards to it. Save runs only after validation passes, then
 * the page is popped. Tapping a marker opens a selection page whose chosen element goes back to
 * the view model. Image taps start a photo action for invoice or product documents. Message
 * subscriptions are dropped when the page is removed from its parent.
 */
using landavik.Common.Controls;
using landavik.Common.Models;
using landavik.Common.ViewControls;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Common.Views;
using landavik.Mobile.Tools;
using landavik.Mobile.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TransactionInOutEditFormPage : LANDAVIKContentPageBase
    {
        private readonly TransactionInOutViewModel _vm;

        public TransactionInOutEditFormPage(InitParamBundle parameters)
        {
            InitializeComponent();
            _vm = BaseViewModel.CreateBaseViewModel<TransactionInOutViewModel>(this, parameters);
        }

        /// <summary>
        /// Stored on the view model, not the page, so a callback set here is the one the view model
        /// holds.
        /// </summary>
        public Action<bool, Transaction> OnTransSaved
        {
            get { return _vm.OnTransSaved; }
            set { _vm.OnTransSaved = value; }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent == null) //Remove from messaging center when page is destroying
            {
                _vm.UnsubscribeMsg();
            }
        }

        private async void SaveTransaction_Clicked(object sender, EventArgs e)
        {
            // When validation fails, the message is discarded and the page stays open with nothing
            // saved.
            if (_vm.Validate(out string msg))
            {
                // Awaiting the save before popping means the page closes only once SaveChanges has
                // finished.
                await _vm.SaveChanges();
                await _vm.NavigationPopAsync();
            }
        }

        private async void CancelTransaction_Clicked(object sender, EventArgs e)
        {
            await _vm.NavigationPopAsync();
        }

        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            var cell = sender as ViewCell;
            // The list height is one row's height times the marker count, e.g. row height 40 plus
            // margins 4 and 4 plus 1 gives 49, and three markers give 147.
            var markerRowHeight =
                cell.View.Bounds.Height + cell.View.Margin.Top + cell.View.Margin.Bottom +
                1;
            if (MarkersListView.ItemsSource is ObservableCollection<TransactionsMarker> markersList)
            {
                MarkersListView.HeightRequest = markerRowHeight * markersList.Count();
            }
            else
            {
                MarkersListView.HeightRequest = 0;
            }
        }

        private async void MarkerListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var marker = new evsaNor.Repository.Entities.MarkerEntity(e.Item as evsaNor.Repository.Entities.MarkerEntity);

            var markerSelectionPage = new MarkerElemSelectionPage(new InitParamBundle("Marker", marker));

            await _vm.NavigationPushAsync(markerSelectionPage);

            // Set after the push is awaited, so a chosen element reaches SetMarkerElem through
            // this handler.
            markerSelectionPage.SelectEntityAction = MarkerElemSelectionPage_SelectEntityAction;
        }

        private void MarkerElemSelectionPage_SelectEntityAction(MarkerElem markerElem)
        {
            _vm.SetMarkerElem(markerElem);
        }

        private void ReceiptImage_Tapped(object sender, EventArgs e)
        {
            _vm.PhotoAction(Common.Enums.DocumentTypesEnum.INVOICE, false);
        }

        private void ProduktImage_Tapped(object sender, EventArgs e)
        {
            _vm.PhotoAction(Common.Enums.DocumentTypesEnum.PRODUCT, false);
        }
    }
}
