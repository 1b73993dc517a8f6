/*
 * Switches a XAML slide's layout between landscape and portrait visual states whenever its size
 * changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.AppIntro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnimatedCheckboxSlideView : ContentView
    {
        public AnimatedCheckboxSlideView()
        {
            // Must run first, because it creates mainStack and mainGrid, which the handler uses.
            InitializeComponent();
            SizeChanged += delegate
            {
                // A square size, such as 300 by 300, counts as Portrait.
                var state = this.Width > this.Height ? "Landscape" : "Portrait";
                VisualStateManager.GoToState(mainStack, state);
                VisualStateManager.GoToState(mainGrid, state);
                // Only the grid's direct children get the state.
                foreach (View child in mainGrid.Children)
                    VisualStateManager.GoToState(child, state);
            };
        }
    }
}
