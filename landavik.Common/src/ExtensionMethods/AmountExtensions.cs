using System;
using System.Globalization;
using System.Linq;

namespace landavik.Common.ExtensionMethods
{
    /// <summary>
    /// Amount conversions between what the user types and what the app shows.
    /// </summary>
    public static class AmountExtensions
    {
        /// <summary>
        /// Parses an amount typed with a comma or a dot as the decimal separator; spaces and the
        /// separators before the last one are read as digit grouping. Blank or unreadable text
        /// gives null.
        /// </summary>
        public static decimal? ToDecimal(this string s)
        {
            if (string.IsNullOrWhiteSpace(s))
                return null;

            var text = new string(s.Where(c => !char.IsWhiteSpace(c)).ToArray());
            var last = Math.Max(text.LastIndexOf(','), text.LastIndexOf('.'));
            if (last >= 0)
                text = text.Substring(0, last).Replace(",", "").Replace(".", "") + "." + text.Substring(last + 1);

            decimal value;
            if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
                return value;
            return null;
        }

        /// <summary>
        /// Formats an amount with 2 decimals as currency of the culture langId (e.g. "pl-PL");
        /// without a known langId, as a number in the current culture.
        /// </summary>
        public static string KwotaToString(this decimal amount, string langId)
        {
            if (!string.IsNullOrWhiteSpace(langId))
            {
                try
                {
                    return amount.ToString("C2", new CultureInfo(langId));
                }
                catch (CultureNotFoundException)
                {
                }
            }
            return amount.ToString("N2", CultureInfo.CurrentCulture);
        }
    }
}
