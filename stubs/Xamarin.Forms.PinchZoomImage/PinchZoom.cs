// Stand-in for the unserved package Xamarin.Forms.PinchZoomImage: PinchZoom, a ContentView that
// shows its Content. Pinch and pan gestures need a touch screen, so none are handled here.
namespace Xamarin.Forms.PinchZoomImage
{
    public class PinchZoom : ContentView
    {
    }
}
