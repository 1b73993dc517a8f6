/*
 * Renders the shared Entry on Android as borderless centred text. It widens the characters that
 * numeric fields accept and can give the native view an Android resource id named by a custom
 * entry property.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using landavik.Common.Controls;
using landavik.Common.Controls.Base;
using landavik.Mobile.Droid.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace landavik.Mobile.Droid
{
    public class LANDAVIKEntryRendererAndroid : EntryRenderer
    {
        public LANDAVIKEntryRendererAndroid(Context ct) : base(ct)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                Control.Background = null;
                Control.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
                Control.SetPadding(0, 0, 0, 0);
                Control.TextAlignment = global::Android.Views.TextAlignment.Center;
                Control.Gravity = GravityFlags.Center;

                // MaskClass isolates the input-class bits, so any numeric variant (signed, decimal
                // or plain) matches here.
                if ((Control.KeyListener.InputType & InputTypes.MaskClass) == InputTypes.ClassNumber)
                {
                    // Lets numeric fields accept digits, comma, period, space and minus. This
                    // covers both decimal separators and negative values.
                    Control.KeyListener = DigitsKeyListener.GetInstance("1234567890,. -");
                }

                if (e.NewElement is LANDAVIKEntryBase landavikEntryBase)
                {
                    if (!string.IsNullOrWhiteSpace(landavikEntryBase.ResourceName))
                    {
                        // A lookup result of -1 means no matching resource, and in that case the
                        // view keeps its generated id.
                        int resourceId = ResourceTools.GetResoutceId(landavikEntryBase.ResourceName);
                        if (resourceId != -1)
                        {
                            Control.Id = resourceId;
                        }
                    }
                }
            }
        }
    }
}
