/*
 * Switches the view between Landscape and Portrait visual states whenever its size changes,
 * applying the state to the main stack, the main grid and each direct child of the grid.
 */
namespace landavik.AppIntro.Views {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class AnimatedSwitchSlideView : ContentView {
        
        public AnimatedSwitchSlideView() {
            this.InitializeComponent();
            this.SizeChanged += (object sender, EventArgs args) => {
                // A square size counts as Portrait; only a strictly wider view is Landscape.
                string state = (this.Width > this.Height) ? "Landscape" : "Portrait";
                VisualStateManager.GoToState(this.mainStack, state);
                VisualStateManager.GoToState(this.mainGrid, state);
                foreach (View e in this.mainGrid.Children) {
                    VisualStateManager.GoToState(e, state);
                }
            };
        }
    }
}
