using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.ExtensionMethods
{
    /// <summary>
    /// XAML markup extension loading an embedded image, e.g. Source "logo.png" gives resource
    /// "landavik.Mobile.Resources.logo.png".
    /// </summary>
    [ContentProperty("Source")]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(System.IServiceProvider serviceProvider)
        {
            if (Source == null)
            {
                return null;
            }

            // Resource names are resolved in this assembly.
            return ImageSource.FromResource("landavik.Mobile.Resources." + Source, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
