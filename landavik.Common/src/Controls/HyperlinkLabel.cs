using Xamarin.Essentials;
using Xamarin.Forms;

namespace landavik.Common.Controls
{
    /// <summary>
    /// An underlined label in the link colour; a tap opens Url in the browser. "#LANDAVIK#" in
    /// Url stands for the portal address.
    /// </summary>
    public class HyperlinkLabel : Label
    {
        public const string PortalPlaceholder = "#LANDAVIK#";

        public static readonly BindableProperty UrlProperty =
            BindableProperty.Create(nameof(Url), typeof(string), typeof(HyperlinkLabel), string.Empty);

        public string Url
        {
            get => (string)GetValue(UrlProperty);
            set => SetValue(UrlProperty, value);
        }

        public HyperlinkLabel()
        {
            TextDecorations = TextDecorations.Underline;
            SetDynamicResource(TextColorProperty, "Hiperlink");

            var tap = new TapGestureRecognizer();
            tap.Tapped += async (s, e) =>
            {
                if (!string.IsNullOrWhiteSpace(Url))
                    await Launcher.OpenAsync(Url.Replace(PortalPlaceholder, evsaNor.LANDAVIKMobileValues.Urlf4fPortal));
            };
            GestureRecognizers.Add(tap);
        }
    }
}
