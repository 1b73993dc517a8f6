/*
 * Report line with a name, a decimal value and a sum flag. FormattedValue renders the value using
 * the culture named in LangId, for example "en-US".
 */
using System.Globalization;

namespace evsaNor.Repository.Types
{
    public class ReportDataElem
    {
        public string Name { get; set; }
        public decimal Value { get; set; }
        public string LangId { get; set; }
        public bool Suma { get; set; }
        public string FormattedValue
        {
            get
            {
                return Value.ToString(new CultureInfo(LangId));
            }
        }
    }
}
