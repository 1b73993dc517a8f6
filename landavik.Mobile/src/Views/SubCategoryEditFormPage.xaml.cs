/*
 * Hosts the subcategory add/edit form: it builds its view model from the passed parameters and
 * routes color-picker choices and cancels to it. On toolbar save, a successful save closes the
 * modal, and for a new entity hands it to AddedEntityAction.
 */
using landavik.Common.ViewModels.Base;
using landavik.Common.Views;
using landavik.Mobile.ViewControls;
using landavik.Mobile.ViewModels.Categories;
using evsaNor.Repository.Entities;
using ListViewColors;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SubCategoryEditFormPage : LANDAVIKContentPageBase
	{
		private readonly SubCategoryEditViewModel _vm;
		/// <summary>
		/// Invoked only for a newly added entity, after a successful save and after the modal has
		/// closed.
		/// </summary>
		public Action<SubCategoryEntity> AddedEntityAction;

		public SubCategoryEditFormPage(InitParamBundle parameters)
		{
			InitializeComponent();

			_vm = landavik.Common.ViewModels.BaseViewModel.CreateBaseViewModel<SubCategoryEditViewModel>(this, parameters);

			cSelectColor.ChoisedSelectColor = SelectColor_Choised;
			cSelectColor.Canceled = SelectColor_Canceled;
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();

			// A null Parent means the page was removed, so the view model's message subscriptions
			// end here.
			if (Parent == null)
				_vm.UnsubscribeMsg();
		}

		async void SaveToolbarItem_Clicked(object sender, EventArgs e)
		{
			if (await _vm.SaveEntity())
			{
				await _vm.NavigationPopModalAsync();
				if (_vm.IsAdd)
					AddedEntityAction?.Invoke(_vm.Entity);
			}
		}

		private void SelectColor_Choised(NamedColor color)
		{
			_vm.SetColor(color);
		}

		private void SelectColor_Canceled()
		{
			// Cancelling only hides the picker and leaves the current color unchanged.
			_vm.SelectColorVisible = false;
		}
	}
}
