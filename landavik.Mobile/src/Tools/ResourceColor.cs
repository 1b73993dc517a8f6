using Xamarin.Forms;

namespace landavik.Mobile.Tools
{
    /// <summary>
    /// Reads a colour of the current theme from the application resources, so the converters
    /// follow theme changes.
    /// </summary>
    internal static class ResourceColor
    {
        public static Color Get(string key)
        {
            if (Application.Current != null
                && Application.Current.Resources.TryGetValue(key, out var value)
                && value is Color color)
                return color;
            return Color.Default;
        }
    }
}
