/*
 * Renders the shared TimePicker on Android as plain centred text. Each time the element changes,
 * it removes the stock background and padding from the native control.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace landavik.Mobile.Droid
{
    public class LANDAVIKTimePickerRendererAndroid : TimePickerRenderer
    {
        public LANDAVIKTimePickerRendererAndroid(Context context) : base(context)
        {
            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.TimePicker> e)
        {
            base.OnElementChanged(e);
                Control.Gravity = GravityFlags.Center;
                // Clearing the drawable removes the stock underline, and the transparent colour
                // prevents any fill.
                Control.Background = null;
                Control.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
                Control.SetPadding(0, 0, 0, 0);
        }
    }
}
