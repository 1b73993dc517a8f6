/*
 * A modal Xamarin.Forms page that gives its map control to the view model and reports its result
 * through PlaceChanged. Saving pops the modal and raises the event with the view model's place
 * data. Adding a contractor opens an edit form whose callback pops and raises the event with the
 * contractor attached. A confirmed delete pops and raises it with null arguments.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using landavik.Common.Views;
using static landavik.Common.AFContainer;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.ViewModels;
using evsaNor.Repository.Entities;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationPage : LANDAVIKContentPageBase
    {
	    readonly LocationViewModel _vm;
		public event EventHandler<PlaceEventArgs> PlaceChanged;

		public LocationPage(InitParamBundle parameters)
        {
			InitializeComponent();

			// Create viewModel with container
			_vm = BaseViewModel.CreateBaseViewModel<LocationViewModel>(this, parameters);
			// mapa exists only after InitializeComponent, so this assignment must follow it.
			_vm.MapCtr = mapa;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();
			// A null Parent means the page has been detached, which is when the view model's
			// message subscriptions are released.
			if (Parent == null)
			{
				_vm.UnsubscribeMsg();
			}
        }
        #region events

        private async void SaveToolbarItem_Clicked(object sender, System.EventArgs e)
		{
			await _vm.NavigationPopModalAsync();
			// Listeners are notified only after the modal pop completes.
			PlaceChanged?.Invoke(this, _vm.GetPlaceEventArgs());
		}

		private void AddToContractors_Clicked(object sender, object e)
		{
			//https://stackoverflow.com/questions/44548484/can-you-set-a-navigation-bar-on-formsapplicationpage
			InitParamBundle Param = new InitParamBundle("AddEntity", true);
			Param.Add("NewNameEntity", _vm.Name);

			ContractorEditFormPage ContractorEdit = new ContractorEditFormPage(Param);
			Navigation.PushModalAsync(new NavigationPage(ContractorEdit));
			// The callback is set after the push starts, which is not awaited; the form invokes it
			// with the new contractor.
			ContractorEdit.AddedEntityAction = PageContractor_AddContractor;
		}
		private async void PageContractor_AddContractor(ContractorEntity contractor)
		{
			await _vm.NavigationPopModalAsync();
			PlaceEventArgs  eventParams = _vm.GetPlaceEventArgs();
			eventParams.contractorEntity = contractor;
			PlaceChanged?.Invoke(this, eventParams);
		}
		private void DeleteLocation_Clicked(object sender, object e)
		{
			PopupService.Show(AppResources.Deleting, AppResources.LocalizationDeleteQuestion, AppResources.BtnYes, async () =>
			{
				try
				{
					await _vm.NavigationPopModalAsync();
					// Null arguments tell listeners that the location was deleted.
					PlaceChanged?.Invoke(this, null);

				}
				catch
				{
					await PopupService.ShowInformation(AppResources.Deleting, AppResources.ErrorDelete, AppResources.OKText);
				}
			}, AppResources.BtnNo, null);
		}

        #endregion
    }
}
