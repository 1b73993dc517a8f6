using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using landavik.Common.Models;
using landavik.Common.Views;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;

namespace landavik.Mobile.Views
{
	/// <summary>
	///   Represents the view for selecting or managing <see cref="SubCategory"/> instances.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SubCategoriesSelectionPage : LANDAVIKContentPageBase
	{
		private readonly ViewModels.SubCategoriesSelectionViewModel _vm;
		#region Properties

		/// <summary>
		///   Gets or sets the action called when selecting an entity on this page.
		/// </summary>
		/// <value>The select entity action.</value>
		public Action<SubCategory> SelectEntityAction
		{
			get => _vm.SelectEntityAction;

			set => _vm.SelectEntityAction = value;
		}

		#endregion

		public SubCategoriesSelectionPage(InitParamBundle parameters = null)
		{
			InitializeComponent();
			// Created after InitializeComponent; a null bundle is passed on as is when the page is
			// opened without parameters.
			_vm = BaseViewModel.CreateBaseViewModel<ViewModels.SubCategoriesSelectionViewModel>(this, parameters);
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// Runs on every appearance, not just the first, so entries added or edited on pages
			// opened from here show when the user returns.
			await _vm.ReloadData();
		}

		/// <summary>
		/// When the parent is removed it means we are leaving this page.
		/// Unsubscribe the view model from messages to prevent memory leaks.
		/// </summary>
		protected override void OnParentSet()
		{
			base.OnParentSet();
			if (Parent == null)
				_vm.UnsubscribeMsg();
		}
	}
}
