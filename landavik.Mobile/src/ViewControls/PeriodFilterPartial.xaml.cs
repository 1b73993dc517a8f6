using System.Windows.Input;
using landavik.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.ViewControls
{
	/// <summary>
	/// Period bar of the lists and reports: previous/next period arrows and the period text, which
	/// opens PeriodPage. Its layout is bound to its own PeriodFilterViewModel, while the control
	/// itself keeps the page's binding context, so PeriodChangedCommand binds to the page's view
	/// model.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PeriodFilterPartial : ContentView
	{
		private readonly PeriodFilterViewModel _vm;

		public static readonly BindableProperty PeriodChangedCommandProperty = BindableProperty.Create(
			propertyName: "PeriodChangedCommand",
			returnType: typeof(ICommand),
			declaringType: typeof(PeriodFilterPartial),
			defaultValue: null,
			defaultBindingMode: BindingMode.Default,
			propertyChanged: PeriodChangedCommandPropertyChanged
		);

		public ICommand PeriodChangedCommand
		{
			get { return (ICommand)GetValue(PeriodChangedCommandProperty); }
			set { SetValue(PeriodChangedCommandProperty, value); }
		}

		public PeriodFilterPartial()
		{
			InitializeComponent();

			// Navigation is the view's proxy, which reaches the page's navigation once the control
			// is placed on a page.
			_vm = new PeriodFilterViewModel(Navigation);
			_vm.PeriodFilterChangedCommand = PeriodChangedCommand;
			cLayout.BindingContext = _vm;
		}

		/// <summary>
		/// Reloads the saved period; the pages call it from OnAppearing.
		/// </summary>
		public void Appearing()
		{
			_vm.ReadSettings();
		}

		static private void PeriodChangedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			PeriodFilterPartial thePartial = (PeriodFilterPartial)bindable;
			// The view model may not exist yet while XAML of the page sets the property during
			// construction; the constructor copies the value then.
			if (thePartial._vm != null)
				thePartial._vm.PeriodFilterChangedCommand = newValue as ICommand;
		}
	}
}
