/*
 * Renders the shared DatePicker on Android as plain centred text. Once the native control exists,
 * the renderer removes its default background and padding.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace landavik.Mobile.Droid
{
    public class LANDAVIKDatePickerRendererAndroid : DatePickerRenderer
    {
        public LANDAVIKDatePickerRendererAndroid(Context context) : base(context)
        {
            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.DatePicker> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                Control.Gravity=GravityFlags.Center;
                // Setting the background drawable to null removes the stock underline, and the
                // transparent colour keeps any fill from being painted.
                Control.Background = null;
                Control.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
                Control.SetPadding(0, 0, 0, 0);
            }
        }
    }
}
