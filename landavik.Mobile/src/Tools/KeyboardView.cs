using Xamarin.Forms;

namespace landavik.Mobile.Tools
{
    /// <summary>
    /// Root grid of the edit forms. The shared code adds nothing to Grid: keeping the fields above
    /// the on-screen keyboard is left to the platform (Android resizes the window, see
    /// App.UseWindowSoftInputModeAdjust).
    /// </summary>
    public class KeyboardView : Grid
    {
    }
}
