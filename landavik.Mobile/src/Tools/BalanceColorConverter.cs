using System;
using System.Globalization;
using Xamarin.Forms;

namespace landavik.Mobile.Tools
{
    /// <summary>
    /// Amount (balance, summary, available funds, credit) to its text colour: negative amounts in
    /// the expense colour, positive ones in the income colour, zero in the normal text colour.
    /// </summary>
    public class BalanceColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal amount = 0;
            if (value != null)
            {
                try
                {
                    amount = System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    amount = 0;
                }
            }

            if (amount < 0)
                return ResourceColor.Get("ExpenseTextColor");
            if (amount > 0)
                return ResourceColor.Get("IncomeTextColor");
            return ResourceColor.Get("TextColor");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
