/*
 * Code-behind for a Xamarin.Forms page that creates its view model once, reloads that model's data
 * each time the page appears, and has it unsubscribe from messages when the page is detached.
 * Tapped list items pass their value to the view model, and a background tap hides the add list.
 */
using System;
using landavik.Common.ViewModels;
using landavik.Common.Views;
using landavik.Mobile.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubCategoriesPage : LANDAVIKContentPageBase
    {
        private readonly ViewModels.SubCategoriesViewModel _vm;
        public SubCategoriesPage()
        {
            InitializeComponent();

            _vm = BaseViewModel.CreateBaseViewModel<ViewModels.SubCategoriesViewModel>(this, null);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _vm.ReloadData();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null Parent means the page was removed from its container.
            if(Parent == null)
            {
                _vm.UnsubscribeMsg();
            }
        }

        private async void OnAddTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as ChoiceListItem;
            // Taps on items that are not ChoiceListItem are ignored.
            if(item == null)
                return;

            await _vm.AddListSelect(item.Value);
        }

        private void Background_Tapped(object sender, EventArgs e)
        {
            _vm.AddListVisible = false;
        }
    }
}
