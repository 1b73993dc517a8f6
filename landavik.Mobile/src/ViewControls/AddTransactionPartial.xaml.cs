using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.ViewControls
{
	/// <summary>
	/// Bottom bar with the expense, income and transfer buttons. They run AddTransactionCommand of
	/// the page's view model (TransactionBaseViewModel) with "1", "2" and "3".
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddTransactionPartial : ContentView
	{
		public AddTransactionPartial()
		{
			InitializeComponent();
		}
	}
}
