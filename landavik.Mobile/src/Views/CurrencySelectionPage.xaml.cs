/*
 * Shows a list of currencies whose view model is built in the constructor and reloaded each time
 * the page appears. Tapping a currency hands it to the caller's callback and then pops the page,
 * and the view model's message subscriptions are dropped once the page is detached.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using landavik.Common.ViewModels;
using landavik.Common.Models;
using landavik.Mobile.ViewModels;
using landavik.Common.Views;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CurrencySelectionPage : LANDAVIKContentPageBase
    {
        readonly CurrencySelectionViewModel _vm;

        public CurrencySelectionPage()
        {
            InitializeComponent();

            _vm = BaseViewModel.CreateBaseViewModel<CurrencySelectionViewModel>(this, null);
        }

        /// <summary>
        /// Stored on the view model rather than the page, so callers set it after construction.
        /// </summary>
        public Action<Currency> SelectEntityAction
        {
            get => _vm.SelectEntityAction;
            set => _vm.SelectEntityAction = value;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await _vm.ReloadData();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // A null parent means the page was removed from its navigation host.
            if (Parent == null)
            {
                _vm.UnsubscribeMsg();
            }
        }

        async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is Currency item)
            {
                SelectEntityAction?.Invoke(item);
            }

            // The page pops even when the tapped item is not a currency.
            await _vm.NavigationPopAsync();
        }
    }
}
