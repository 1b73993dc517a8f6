using System;
using System.Globalization;
using evsaNor.Sync.ConstantValues;
using Xamarin.Forms;

namespace landavik.Mobile.Tools
{
    /// <summary>
    /// Operation of a transaction (OperationType, or its stored int value) to its text colour:
    /// income in the income colour, expense in the expense colour, anything else (transfers) in
    /// the transaction colour.
    /// </summary>
    public class OperationType2ColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            OperationType? operation = null;
            if (value is OperationType op)
                operation = op;
            else if (value is int n)
                operation = (OperationType)n;

            if (operation == OperationType.Income || operation == OperationType.Revenue)
                return ResourceColor.Get("IncomeTextColor");
            if (operation == OperationType.Expense)
                return ResourceColor.Get("ExpenseTextColor");
            return ResourceColor.Get("TransactionTextColor");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
