/*
 * Whenever the view's size changes, switches the stack, the grid and each grid child between
 * Landscape and Portrait visual states.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.AppIntro.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AnimatedButtonSlideView : ContentView
	{
		public AnimatedButtonSlideView()
		{
			InitializeComponent();

			this.SizeChanged += (sender, args) =>
			{
				// A square view, where Width equals Height, counts as Portrait.
				string state = (this.Width > this.Height) ? "Landscape" : "Portrait";

				VisualStateManager.GoToState(this.mainStack, state);

				VisualStateManager.GoToState(this.mainGrid, state);

				// Each child is set separately, because the grid's own state does not pass to its
				// children.
				foreach (var view in this.mainGrid.Children)
				{
					VisualStateManager.GoToState(view, state);
				}
			};
		}
	}
}
