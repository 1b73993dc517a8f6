using Xamarin.Forms;

namespace landavik.Common.Controls
{
    /// <summary>
    /// Frame whose border the platform renderer draws itself: with Full, a rounded border in the
    /// colour resource named by LANDAVIKBorderColor ("BorderPrimary" when empty); otherwise a line
    /// along the bottom edge.
    /// </summary>
    public class LANDAVIKFrame : Frame
    {
        public enum eBorderStyle
        {
            Full,
            Underline
        }

        /// <summary>
        /// The key of a Color resource, e.g. "TransBorder" or "Error".
        /// </summary>
        public static readonly BindableProperty LANDAVIKBorderColorProperty =
            BindableProperty.Create(nameof(LANDAVIKBorderColor), typeof(string), typeof(LANDAVIKFrame), string.Empty);

        public string LANDAVIKBorderColor
        {
            get => (string)GetValue(LANDAVIKBorderColorProperty);
            set => SetValue(LANDAVIKBorderColorProperty, value);
        }

        public static readonly BindableProperty BorderStyleProperty =
            BindableProperty.Create(nameof(BorderStyle), typeof(eBorderStyle), typeof(LANDAVIKFrame), eBorderStyle.Full);

        public eBorderStyle BorderStyle
        {
            get => (eBorderStyle)GetValue(BorderStyleProperty);
            set => SetValue(BorderStyleProperty, value);
        }

        public LANDAVIKFrame() : base()
        {
            // The drawn border replaces the shadow; the padding keeps the content inside it.
            HasShadow = false;
            CornerRadius = 7;
            Padding = new Thickness(2);
        }
    }
}
