/*
 * Category edit page that builds its view model from the passed parameters, forwards the color
 * picker's choose and cancel callbacks to it, and saves from the toolbar. After a successful save
 * it pops the modal and, only when adding, passes the saved entity to AddedEntityAction. When the
 * page loses its parent, the view model's message subscriptions are removed.
 */
using ListViewColors;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using landavik.Mobile.ViewModels.Categories;
using landavik.Common.Views;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using evsaNor.Repository.Entities;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryEditFormPage : LANDAVIKContentPageBase
    {
        private readonly CategoryEditViewModel _vm;
        /// <summary>
        /// zpracuje se po provedeni
        /// na vstupu ulozena nova entita
        /// </summary>
        public Action<CategoryEntity> AddedEntityAction;

        /// <summary>
        /// Constructor
        /// Konstruktor
        /// </summary>
        public CategoryEditFormPage(InitParamBundle parameters = null)
        {
            InitializeComponent();
            _vm = BaseViewModel.CreateBaseViewModel<CategoryEditViewModel>(this, parameters);
            // cSelectColor exists only after InitializeComponent, so the picker callbacks are
            // wired after it.
            this.cSelectColor.ChoisedSelectColor = SelectColor_Choised;
            this.cSelectColor.Canceled = SelectColor_Canceled;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null parent means the page was removed, so the view model stops receiving
            // messages.
            if (this.Parent == null) _vm.UnsubscribeMsg();
        }

        /// <summary>
        /// Event after Toolbar Save
        /// Event po kliknuti na save tolbaru
        /// </summary>
        private async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            if (await _vm.SaveEntity())
            {
                await _vm.NavigationPopModalAsync();
                // Runs after the modal is popped; edits of an existing entity never invoke it.
                if (_vm.IsAdd) this.AddedEntityAction?.Invoke(_vm.Entity);
            }
        }

        private void SelectColor_Choised(NamedColor color)
        {
            _vm.SetColor(color);
        }

        private void SelectColor_Canceled()
        {
            // Cancel only hides the picker without calling SetColor.
            _vm.SelectColorVisible = false;
        }
    }
}
