/*
 * Lets the user pick a Category from a list and hands the choice back through a callback. The view
 * model is built from this page and the optional parameters, reloads its data each time the page
 * appears, and drops its message subscriptions once the page loses its parent.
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
    /// <inheritdoc />
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoriesSelectionPage : LANDAVIKContentPageBase
    {
        /// <summary>
        /// Assigned in the constructor; SelectEntityAction reads and writes through it.
        /// </summary>
        private readonly CategoriesSelectionViewModel _vm;
        /// <summary>
        /// Action which is called when some Category is selected
        /// </summary>
        public Action<Category> SelectEntityAction
        {
            get { return _vm.SelectEntityAction; }
            set { _vm.SelectEntityAction = value; }
        }

        /// <inheritdoc />
        public CategoriesSelectionPage(InitParamBundle parameters = null)
        {
            InitializeComponent();
            _vm = BaseViewModel.CreateBaseViewModel<CategoriesSelectionViewModel>(this, parameters);
        }

        /// <inheritdoc />
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await _vm.ReloadData();
        }

        /// <inheritdoc />
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null Parent means the page has left the visual tree.
            if (Parent == null)
            {
                _vm.UnsubscribeMsg();
            }
        }

        private async void ListView_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            if (e.Item is Category category)
            {
                SelectEntityAction?.Invoke(category);
            }

            // Pops even when the tapped item is not a Category, so no callback fires then.
            await Navigation.PopAsync();
        }
    }
}
