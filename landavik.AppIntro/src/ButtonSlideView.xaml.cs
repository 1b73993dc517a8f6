/*
 * Switches the layout and every grid child between Landscape and Portrait visual states on each
 * size change, choosing by whether width exceeds height.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.AppIntro.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonSlideView : ContentView {
        public ButtonSlideView() {
            InitializeComponent();
            SizeChanged += (object sender, EventArgs args) => {
                // Equal width and height, as in a square view, selects Portrait.
                string state = Width > Height ? "Landscape" : "Portrait";
                VisualStateManager.GoToState(mainStack, state);
                VisualStateManager.GoToState(mainGrid, state);
                foreach (View child in mainGrid.Children) {
                    VisualStateManager.GoToState(child, state);
                }
            };
        }
    }
}
