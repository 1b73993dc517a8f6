using System;
using System.Globalization;
using Xamarin.Forms;

namespace landavik.Mobile.Tools
{
    /// <summary>
    /// ShowActive of the list's view model to the visibility of the active/inactive icon.
    /// ShowActive true lists only active entries (GetModelEntities activeOnly), so the icon is shown
    /// only when ShowActive is false and inactive entries are listed too.
    /// </summary>
    public class ActiveIconVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
