/*
 * Renders the shared Editor on Android without the stock background or padding, with its text
 * centred. Styling is applied when the element is attached.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace landavik.Mobile.Droid
{
    public class LANDAVIKEditorRendererAndroid : EditorRenderer
    {
        public LANDAVIKEditorRendererAndroid(Context ct) : base(ct)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            // The styling runs only once a native view exists to receive it.
            if (Control != null)
            {
                Control.Background = null;
                Control.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
                Control.SetPadding(0, 0, 0, 0);
                Control.TextAlignment = global::Android.Views.TextAlignment.Center;
            }
        }
    }
}
