using System;
using System.Globalization;

namespace evsaNor.Core
{
    /// <summary>
    /// Language helpers.
    /// </summary>
    public static class Lang
    {
        /// <summary>
        /// "count noun" with the plural form the language needs. pluralForms lists the forms
        /// separated by ';': Polish "miesiąc;miesiące;miesięcy" (1; 2-4, 22-24...; 0, 5-21, 25...),
        /// English and others "month;months" (1; other). A missing form falls back to the last one
        /// given.
        /// </summary>
        public static string GetNamePlurals(int count, string pluralForms, string cultureName)
        {
            string[] forms = (pluralForms ?? string.Empty).Split(';');
            for (int i = 0; i < forms.Length; i++)
            {
                forms[i] = forms[i].Trim();
            }

            string lang = string.Empty;
            try
            {
                lang = CultureInfo.GetCultureInfo(cultureName ?? string.Empty).TwoLetterISOLanguageName;
            }
            catch (CultureNotFoundException)
            {
            }

            int n = Math.Abs(count);
            int index;
            if (lang == "pl")
            {
                int n10 = n % 10;
                int n100 = n % 100;
                if (n == 1)
                {
                    index = 0;
                }
                else if (n10 >= 2 && n10 <= 4 && (n100 < 12 || n100 > 14))
                {
                    index = 1;
                }
                else
                {
                    index = 2;
                }
            }
            else
            {
                index = n == 1 ? 0 : 1;
            }

            string form = forms[Math.Min(index, forms.Length - 1)];
            return string.IsNullOrEmpty(form)
                ? count.ToString(CultureInfo.InvariantCulture)
                : count.ToString(CultureInfo.InvariantCulture) + " " + form;
        }
    }
}
