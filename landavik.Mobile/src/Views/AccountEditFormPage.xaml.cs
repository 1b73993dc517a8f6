/*
 * Backs a modal account add-or-edit page: the constructor builds its view model from the passed
 * parameters, and saving closes the page on success, then reports a newly added entity through
 * AddedEntityAction.
 */
using System;

using landavik.Common.Views;
using landavik.Common.ViewModels;
using landavik.Mobile.ViewModels;
using landavik.Common.ViewModels.Base;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using evsaNor.Repository.Entities;

namespace landavik.Mobile.Views
{
	[XamlCompilation( XamlCompilationOptions.Compile )]
	public partial class AccountEditFormPage : LANDAVIKContentPageBase
	{
		readonly AccountEditViewModel _vm;
		
		/// <summary>
		/// Called only after a successful save in add mode, once the modal page has been popped.
		/// </summary>
		public Action<AccountEntity> AddedEntityAction;

		public AccountEditFormPage( InitParamBundle parameters )
		{
			InitializeComponent();

			_vm = BaseViewModel.CreateBaseViewModel<AccountEditViewModel>( 
				this, parameters );
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();

			// A null Parent means the page has been detached, so the view model's message
			// subscriptions are dropped here.
			if( Parent == null )
			{
				_vm.UnsubscribeMsg();
			}
		}

		async void SaveToolbarItem_Clicked( object sender, EventArgs e )
		{
			var result = await _vm.SaveEntity();

			if( result )
			{
				await _vm.NavigationPopModalAsync();

				// A failed save leaves the page open and skips the callback.
				if( _vm.IsAdd )
				{
					AddedEntityAction?.Invoke(_vm.Entity);
				}
			}
		}
	}
}
