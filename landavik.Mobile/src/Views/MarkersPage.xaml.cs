/*
 * Shows a list of markers through a view model built in the constructor, reloading its data each
 * time the page appears and dropping the view model's message subscriptions once the page is
 * removed. Tapping an item opens a modal edit form on a new entity wrapping that marker, while the
 * edit and delete gestures hand their parameter to view model commands.
 */
using landavik.Common.Controls;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Common.Views;
using landavik.Mobile.ViewModels;
using evsaNor.Repository.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarkersPage : LANDAVIKContentPageBase
    {
        private readonly MarkersViewModel _vm;

        public MarkersPage()
        {
            InitializeComponent();

            _vm = BaseViewModel.CreateBaseViewModel<MarkersViewModel>(this, null);
        }


        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the list refreshes after returning from the modal edit
            // form.
            await _vm.ReloadData();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null parent means the page has left the visual tree.
            if (Parent is null)
                _vm.UnsubscribeMsg();
        }


        private async void Marker_Tapped(object sender, ItemTappedEventArgs e)
        {
            // Tapped items of any other type are ignored.
            if (e.Item is Common.Models.Marker item)
            {
                var marker = new MarkerEntity(item);
                // The NavigationPage wrapper gives the modal form its own navigation bar and
                // stack.
                await Navigation.PushModalAsync(new NavigationPage(new MarkerEditFormPage(
                    new InitParamBundle("Entity", marker))));
            }
        }

        private void MarkerEdit_Clicked(object sender, System.EventArgs e)
        {
            var tap = e as TappedEventArgs;
            // The gesture's parameter is passed unchanged, and nothing runs if the command is
            // unset.
            _vm.SubItemTapCommand?.Execute(tap.Parameter);
        }

        private void MarkerDelete_Clicked(object sender, System.EventArgs e)
        {
            var tap = e as TappedEventArgs;
            _vm.DeleteEntityCommand?.Execute(tap.Parameter);
        }
    }
}
