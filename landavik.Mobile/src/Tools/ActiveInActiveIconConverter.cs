using System;
using System.Globalization;
using Xamarin.Forms;

namespace landavik.Mobile.Tools
{
    /// <summary>
    /// Active flag of an entry to the icon name shown by LANDAVIKImage.
    /// </summary>
    public class ActiveInActiveIconConverter : IValueConverter
    {
        public const string ActiveIcon = "Active";
        public const string InActiveIcon = "NotActive";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? ActiveIcon : InActiveIcon;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as string == ActiveIcon;
        }
    }
}
