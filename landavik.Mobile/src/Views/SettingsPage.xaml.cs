/*
 * Code-behind for the settings page. It creates its view model, reloads it each time the page
 * appears unless the database is empty, and pops navigation when a family-database-changed message
 * arrives. The constructor subscribes to that message, and the page unsubscribes once it is
 * detached.
 */
using System;
using landavik.Common;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Common.Views;
using landavik.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : LANDAVIKContentPageBase
    {
        private readonly SettingsViewModel _vm;

		public SettingsPage()
		{
			InitializeComponent();
            _vm = BaseViewModel.CreateBaseViewModel<SettingsViewModel>(this, null);

           MessagingCenter.Subscribe<object>(this, LANDAVIKMessages.msgFamilyDbChanged, OnFamilyDbChanged);
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // An empty database skips the reload.
            if(!AFContainer.DataBaseManager.IsEmptyDb())
            {
                _vm.Reload();
            }
        }

        private void OnFamilyDbChanged(object e)
        {
            // Navigation is queued onto the main thread, whatever thread sent the message.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await _vm.NavigationPopAsync();
            });
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null parent means the page has been detached, so both subscriptions are released
            // here.
            if (Parent == null)
            {
                _vm.UnsubscribeMsg();
                MessagingCenter.Unsubscribe<object>(this, LANDAVIKMessages.msgFamilyDbChanged);
            }
        }
    }
}
