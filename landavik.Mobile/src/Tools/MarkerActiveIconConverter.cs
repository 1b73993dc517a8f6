using System;
using System.Globalization;
using Xamarin.Forms;

namespace landavik.Mobile.Tools
{
    /// <summary>
    /// Expense/Income flag of a marker to the icon name shown by LANDAVIKImage: a tick when the
    /// marker is used for that kind of operation, no icon otherwise.
    /// </summary>
    public class MarkerActiveIconConverter : IValueConverter
    {
        public const string OnIcon = "OK";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? OnIcon : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as string == OnIcon;
        }
    }
}
