/*
 * Shows a list of marker elements and passes the tapped one to a callback supplied by the caller,
 * then leaves the page. The view model created in the constructor holds that callback and reloads
 * its data each time the page appears. It is unsubscribed from messages once the page is detached.
 */
using System;
using landavik.Common.Models;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Common.Views;
using landavik.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarkerElemSelectionPage : LANDAVIKContentPageBase
    {
        readonly MarkerElemSelectionViewModel _vm;
        public Action<MarkerElem> SelectEntityAction { get=>_vm.SelectEntityAction; set=>_vm.SelectEntityAction=value; }
        public MarkerElemSelectionPage(InitParamBundle parameters=null)
        {
            InitializeComponent();
            this._vm=BaseViewModel.CreateBaseViewModel<MarkerElemSelectionViewModel>(this, parameters);
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _vm.ReloadData();
        }
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null Parent means the page has been removed from its parent, so the view model's
            // message subscriptions are released here.
            if (this.Parent==null)
            {
                _vm.UnsubscribeMsg();
            }
        }
        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var selected=e.Item as MarkerElem;
            if (selected!=null)
            {
                SelectEntityAction?.Invoke(selected);
            }
            // The page is popped even when the tapped item is not a MarkerElem; in that case the
            // callback is skipped.
            await this.Navigation.PopAsync();
        }
    }
}
