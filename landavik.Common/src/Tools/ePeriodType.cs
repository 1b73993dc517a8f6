/*
 * Selects the current period, a single particular period, or a from-to range.
 */
namespace landavik.Common.Tools
{
    public enum ePeriodType
    {
        eCurr,
        eSingle,
        eFromTo,
        /// <summary>
        /// Each alias shares its value with the prefixed member.
        /// </summary>
        Current = eCurr, Particular = eSingle, FromTo = eFromTo
    }
}
