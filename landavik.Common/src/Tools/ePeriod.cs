/*
 * Period lengths from a day up to a lifetime.
 */
namespace landavik.Common.Tools
{
    public enum ePeriod {
        eDay,
        eWeek,
        eMonth,
        eYear,
        eLife,
        /// <summary>
        /// Each alias shares its value with the prefixed member, so the two names compare equal.
        /// </summary>
        Day = eDay, Week = eWeek, Month = eMonth, Year = eYear, Life = eLife
    }
}
