/*
 * Draws the border for the shared Frame itself on top of the default rendering. A Full border
 * style strokes a rounded rectangle sized from app resources; any other style fills a thin strip
 * along the bottom. Changes to the custom border colour trigger a redraw, and the built-in shadow
 * is switched off.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using landavik.Common.Controls;
using landavik.Common.Controls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace landavik.Mobile.Droid
{
    public class LANDAVIKFrameRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
    {
        public LANDAVIKFrameRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Invalidate causes Draw to run again, so a new LANDAVIKBorderColor takes effect at
            // once.
            if (e.PropertyName == LANDAVIKFrame.LANDAVIKBorderColorProperty.PropertyName)
            {
                Invalidate();
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<global::Xamarin.Forms.Frame> e)
        {
            base.OnElementChanged(e);
            if (Element != null)
            {
               // Switching the shadow off leaves the custom-drawn border as the only edge
               // decoration.
               Element.HasShadow = false; 
            }
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            // The resources Draw reads are not looked up in the designer, so drawing stops after
            // the base rendering.
            if (Xamarin.Forms.DesignMode.IsDesignModeEnabled)
                return;
            if (Element == null)
                return;
            global::Android.Graphics.Path path = new global::Android.Graphics.Path();
            Paint paint = new Paint
            {
                AntiAlias = true
            };

            if(Element is LANDAVIKFrame frame && frame.BorderStyle==LANDAVIKFrame.eBorderStyle.Full)
            {
                // BorderWidth and CornerRadius are stored as device-independent values and
                // converted to pixels here: for example, 1 at density 2 gives 2px.
                float borderWidth= global::Android.App.Application.Context.ToPixels((float)Convert.ToDouble(Xamarin.Forms.Application.Current.Resources["BorderWidth"]));
                float corneradiuas = global::Android.App.Application.Context.ToPixels((float)Convert.ToDouble(Xamarin.Forms.Application.Current.Resources["CornerRadius"]));
                // Insetting by the border width keeps the centred stroke inside the canvas: a
                // 200x100 canvas with a 2px border gives the rectangle (2,2,198,98).
                RectF rect= new RectF(borderWidth, borderWidth, canvas.Width - borderWidth, canvas.Height- borderWidth);
                path.AddRoundRect(rect, corneradiuas, corneradiuas, global::Android.Graphics.Path.Direction.Cw);
                paint.StrokeWidth = borderWidth;
                paint.SetStyle(Paint.Style.Stroke);
                // An empty LANDAVIKBorderColor falls back to the "BorderPrimary" resource;
                // otherwise the value is used as a resource key and must name a Color.
                string colorResource= string.IsNullOrEmpty(frame.LANDAVIKBorderColor)? "BorderPrimary" : frame.LANDAVIKBorderColor;
                paint.Color = ((Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources[colorResource]).ToAndroid();
            }
            else
            {
                // Produces a filled 3px underline: on a canvas 100px high, it spans y 95 to 98,
                // leaving 2px below.
                RectF rect = new RectF(0f, canvas.Height-5, canvas.Width, canvas.Height-2);
                path.AddRect(rect, global::Android.Graphics.Path.Direction.Cw);
                paint.Color = ((Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["BorderPrimary"]).ToAndroid();
            }
            canvas.DrawPath(path, paint);
        }
    }
}
