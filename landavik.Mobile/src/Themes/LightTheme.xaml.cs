/*
 * Light-theme resource dictionary: both constructors load the XAML, and only the parameterless one
 * passes it to ThemeManager with the light-theme parameter.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using evsaNor.Repository.Repositories;
using ParamRepository = evsaNor.Repository.Repositories.ParamRepository;

namespace landavik.Mobile.Themes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LightTheme : ResourceDictionary
	{
		public LightTheme ()
		{
			InitializeComponent();
			// Runs after InitializeComponent, so the dictionary is already filled when handed to
			// ThemeManager.
			ThemeManager.SetColorsTheme(ParamRepository.eParam.LightTheme, this);
		}

		/// <summary>
		/// Skips the ThemeManager call, so only the XAML-declared resources apply.
		/// </summary>
		public LightTheme(bool e)
		{
			InitializeComponent();
		}
	}
}
