// Stand-in for the unserved package OxyPlot.Xamarin.Forms: PlotView, a View with a bindable Model
// (an OxyPlot.Core PlotModel). Nothing is drawn headless; the view only keeps the model.
using Xamarin.Forms;

namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : View
    {
        public static readonly BindableProperty ModelProperty =
            BindableProperty.Create(nameof(Model), typeof(PlotModel), typeof(PlotView), default(PlotModel));

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }
    }
}
