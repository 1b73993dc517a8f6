using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.ViewControls
{
	/// <summary>
	/// Bottom bar of the edit forms with a confirm (Yes) and a cancel (No) button.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class YesNoViewPartial : ContentView
	{
		public event EventHandler OnYesClick;
		public event EventHandler OnNoClick;

		public YesNoViewPartial()
		{
			InitializeComponent();
		}

		private void Yes_Clicked(object sender, EventArgs e)
		{
			OnYesClick?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// A page that handles No itself gets the event; otherwise No closes the page, which is a
		/// modal form on every page that leaves it unhandled.
		/// </summary>
		private async void No_Clicked(object sender, EventArgs e)
		{
			if (OnNoClick != null)
			{
				OnNoClick(this, EventArgs.Empty);
				return;
			}

			var nav = Navigation;
			if (nav == null)
				return;

			if (nav.ModalStack.Any())
				await nav.PopModalAsync();
			else if (nav.NavigationStack.Count > 1)
				await nav.PopAsync();
		}
	}
}
