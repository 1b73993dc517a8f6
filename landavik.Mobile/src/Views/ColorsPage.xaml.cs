/*
 * Color-editing page that creates its ColorsViewModel from the page and the parameter bundle, then
 * routes the color picker's choose and cancel callbacks to that view model. Saving closes the
 * modal page only when the view model reports success, and detaching the page releases the view
 * model's message subscriptions.
 */
using System;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorsPage : landavik.Common.Views.LANDAVIKContentPageBase
    {
        private readonly ColorsViewModel _vm;

        public ColorsPage(InitParamBundle parameters) : base()
        {
            InitializeComponent();

            _vm = BaseViewModel.CreateBaseViewModel<ColorsViewModel>(this, parameters);

            // The picker reports a choice through this delegate, which hands the color straight to
            // the view model.
            cSelectColor.ChoisedSelectColor = new Action<ListViewColors.NamedColor>(SelectColor_Choised);
            cSelectColor.Canceled = new Action(SelectColor_Canceled);
        }

        #region Override

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // A null Parent means the page was removed, so the subscriptions are released here.
            if (Parent == null)
            {
                _vm.UnsubscribeMsg();
            }
        }
        #endregion

        private async void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            // When Save returns false, the modal stays open.
            if (_vm.Save() == true)
            {
                await _vm.NavigationPopModalAsync();
            }
        }

        #region SelectColor

        private void SelectColor_Choised(ListViewColors.NamedColor color)
        {
            _vm.SetColor(color);
        }

        private void SelectColor_Canceled()
        {
            // Cancelling only hides the picker without calling SetColor.
            _vm.SelectColorVisible = false;
        }
        #endregion
    }
}
