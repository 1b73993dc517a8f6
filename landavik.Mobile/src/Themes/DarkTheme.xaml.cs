using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using evsaNor.Repository.Repositories.ParamRepository;

namespace landavik.Mobile.Themes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DarkTheme : ResourceDictionary
	{
		/// <summary>
		/// The default dark colours, overridden by the ones the user saved (ColorsViewModel stores
		/// them under ColorsDark).
		/// </summary>
		public DarkTheme ()
		{
			InitializeComponent();
			ThemeManager.SetColorsTheme(eParam.ColorsDark, this);
		}

		/// <summary>
		/// Loads the default colours only, without the saved ones.
		/// </summary>
		public DarkTheme(bool e)
		{
			InitializeComponent();
		}
	}
}
