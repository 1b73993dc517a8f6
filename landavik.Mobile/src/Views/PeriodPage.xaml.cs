/*
 * Xamarin.Forms page that delegates its state to a PeriodViewModel built in the constructor;
 * PeriodChanged reads and writes the view model's callback, and the confirmation view's yes click
 * calls the view model's Save.
 */
using System;
using landavik.Common.Tools;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Common.Views;
using landavik.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PeriodPage : LANDAVIKContentPageBase
    {
        private readonly PeriodViewModel _vm;

        /// <summary>
        /// Stored on the view model rather than the page, so it only works once the constructor has
        /// assigned _vm.
        /// </summary>
        public Action<PeriodData> PeriodChanged
        {
            get { return _vm.PeriodChanged; }
            set { _vm.PeriodChanged = value; }
        }

        /// <inheritdoc />
        public PeriodPage(InitParamBundle parameters)
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the page's XAML content already exists when the
            // view model is created.
            _vm = BaseViewModel.CreateBaseViewModel<PeriodViewModel>(this, parameters);
        }

        private void YesNoViewPartial_OnYesClick(object sender, EventArgs e)
        {
            _vm.Save();
        }
    }
}
