using System;
using System.Globalization;
using Xamarin.Forms;

namespace landavik.Mobile.Tools
{
    /// <summary>
    /// Suma flag of a report row to its text colour: sum rows in the primary colour, the other
    /// rows in the normal text colour.
    /// </summary>
    public class ReportColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ResourceColor.Get(value is bool b && b ? "Primary" : "TextColor");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
