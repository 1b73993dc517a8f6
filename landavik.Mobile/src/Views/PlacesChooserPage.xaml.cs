/*
 * Shows a list of places, hands the tapped one to a callback set by the caller, then pops the page
 * off the navigation stack. The view model is built from the init parameters and unsubscribes from
 * messages once the page is detached.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using evsaNor.Sync.Types.GoogleApi.Places;

using landavik.Common.Views;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.ViewModels;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlacesChooserPage : LANDAVIKContentPageBase
    {
        private PlacesChooserViewModel _vm;
        /// <summary>
        /// Set by the opener before any tap; when null, the tap only navigates back.
        /// </summary>
        public Action<Place> SelectEntityAction;

        #region page lifecycle methods
        public PlacesChooserPage(InitParamBundle parameters) : base()
        {
            InitializeComponent();
            _vm = BaseViewModel.CreateBaseViewModel<PlacesChooserViewModel>(this, parameters);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null parent means the page was removed from navigation.
            if (Parent == null)
            {
                _vm.UnsubscribeMsg();
            }
        }
        #endregion

        #region events
        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A null item returns without popping the page.
            if (e.Item == null) return;
            Place p = e.Item as Place;
            if (p != null)
            {
                SelectEntityAction?.Invoke(p);
            }
            // Pops even when the item is not a Place.
            await Navigation.PopAsync();
        }
        #endregion

    }
}
