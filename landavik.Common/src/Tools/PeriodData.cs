/*
 * Holds the date range chosen in a period picker: the unit (day, week, month, year or whole life),
 * how it is chosen (current, single or from-to), and the resulting DateFrom and DateTo, plus
 * display text for them. DateTo is an inclusive end just before the next boundary, either 100 ms
 * earlier or 23:59:59.900 of the last day. The private dtFromEdit and dtToEdit keep the dates the
 * user last picked, so PeriodChanged can rebuild the range when the unit changes. Navigating or
 * setting a start date drops a current period to single once it no longer contains today, via
 * CheckCurrPeriod.
 */
using System;
using landavik.Common.Resources;

namespace landavik.Common.Tools
{
    public class PeriodData
    {
        public ePeriod Period;

        /// <summary>
        /// eCurr makes UpdateDate follow today. eFromTo lets DateTo be edited independently. Any
        /// other type ties DateTo to DateFrom in the setters.
        /// </summary>
        public ePeriodType PeriodType;
        
        public DateTime DateFrom;

        /// <summary>
        /// Inclusive end of the range. For example, a month ends 100 ms before midnight of the
        /// following month's first day.
        /// </summary>
        public DateTime DateTo;

        /// <summary>
        /// When set, GetDayTxt appends the time as HH:mm.
        /// </summary>
        public bool bShowHours;

        /// <summary>
        /// The start and end the user last picked. PeriodChanged does not overwrite them, so
        /// switching units and back restores the picked dates.
        /// </summary>
        private DateTime dtFromEdit;
        private DateTime dtToEdit;

        /// <summary>
        /// Defaults to the current calendar month, from its first day at midnight to its last day
        /// at 23:59:59.900.
        /// </summary>
        public PeriodData()
        {
            Period = ePeriod.eMonth;
            PeriodType = ePeriodType.eCurr;
            bShowHours = false;
            var dt = DateTime.Now;
            DateFrom = dtFromEdit = new DateTime(dt.Year, dt.Month, 1, 0, 0, 0);
            DateTo = DateFrom.AddMonths(1);
            DateTo = dtToEdit = DateTo.AddMilliseconds(-100);
        }

        /// <summary>
        /// Recomputes the range from the clock only for eCurr. Other period types keep their dates.
        /// </summary>
        public void UpdateDate()
        {
            if (PeriodType == ePeriodType.eCurr)
            {
                var dt = DateTime.Now;
                switch (Period)
                {
                    case ePeriod.eDay:
                        DateFrom = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
                        DateTo = DateFrom.AddDays(1);
                        break;
                    case ePeriod.eWeek:
                        DateFrom = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
                        // Moves the start back to the Monday of the current week.
                        DateFrom = GetFirstWeekDay(DateFrom);
                        DateTo = DateFrom.AddDays(7);
                        break;
                    case ePeriod.eMonth:
                        DateFrom = new DateTime(dt.Year, dt.Month, 1, 0, 0, 0);
                        DateTo = DateFrom.AddMonths(1);
                        break;
                    case ePeriod.eYear:
                        DateFrom = new DateTime(dt.Year, 1, 1, 0, 0, 0);
                        DateTo = DateFrom.AddYears(1);
                        break;
                    case ePeriod.eLife:
                        // Whole life returns before the end adjustment and leaves the existing
                        // dates unchanged.
                        return;
                }

                // Shared step for every unit: turns the exclusive next boundary into the inclusive
                // end 100 ms earlier.
                DateTo = DateTo.AddMilliseconds(-100);
                dtFromEdit = DateFrom;
                dtToEdit = DateTo;
            }
        }

        public string GetText()
        {
            var sResult = string.Empty;

            switch (Period)
            {
                case ePeriod.eDay:
                    // A from-to range shows both ends. Otherwise only the start is shown, prefixed
                    // with the weekday name.
                    if (PeriodType == ePeriodType.eFromTo)
                        sResult = GetDayTxt(DateFrom) + " - " + GetDayTxt(DateTo);
                    else
                        sResult = GetDayTxt(DateFrom, true);
                    break;
                case ePeriod.eWeek:
                    // Weeks always show both dates, without weekday or hours.
                    sResult = GetWeekTxt(DateFrom, DateTo);
                    break;
                case ePeriod.eMonth:
                    if (PeriodType == ePeriodType.eFromTo)
                        sResult = GetMonthTxt(DateFrom, false) + " - " + GetMonthTxt(DateTo, false);
                    else
                        sResult = GetMonthTxt(DateFrom);
                    break;
                case ePeriod.eYear:
                    if (PeriodType == ePeriodType.eFromTo)
                        sResult = GetYearTxt(DateFrom) + " - " + GetYearTxt(DateTo);
                    else
                        sResult = GetYearTxt(DateFrom);
                    break;
                case ePeriod.eLife:
                    // A Period value not handled here yields an empty string.
                    sResult = CommonResources.AllLife;
                    break;
            }

            return sResult;
        }

        /// <summary>
        /// For any unit other than day this returns the week-style "from - to" text rather than a
        /// single date.
        /// </summary>
        public string GetDayFromTxt()
        {
            if (Period == ePeriod.eDay)
                return GetDayTxt(DateFrom);
            else
                return GetWeekTxt(DateFrom, DateTo);
        }

        public string GetDayToTxt()
        {
            return GetDayTxt(DateTo);
        }

        public string GetHourFromTxt()
        {
            return DateFrom.ToString("HH:mm");
        }

        public string GetHourToTxt()
        {
            return DateTo.ToString("HH:mm");
        }

        private string GetDayTxt(DateTime dt, bool bWeekDay = false)
        {
            var sResult = "";

            if (bWeekDay)
                sResult = dt.ToString("ddd ", LANDAVIKCommon.AppCurrentCulture);

            sResult += dt.ToShortDateString();

            if (bShowHours)
                sResult += " " + dt.ToString("HH:mm");

            return sResult;
        }

        private string GetWeekTxt(DateTime dtFrom, DateTime dtTo)
        {
            return dtFrom.ToShortDateString() + " - " + dtTo.ToShortDateString();
        }

        private string GetMonthTxt(DateTime dt, bool bLong = true)
        {
            var sDate = dt.ToString(bLong ? "MMMM yyyy" : "MMM yyyy", LANDAVIKCommon.AppCurrentCulture);
            // Upper-cases the first character, because some cultures produce month names in
            // lowercase.
            return sDate.Substring(0, 1).ToUpper() + sDate.Substring(1);
        }

        private string GetYearTxt(DateTime dt)
        {
            return dt.Year.ToString();
        }


        public void PrevPeriod()
        {
            MovePeriod(-1);
        }

        public void NextPeriod()
        {
            MovePeriod(1);
        }


        /// <summary>
        /// Navigating away makes the period a single period. Both ends move by one unit, and the
        /// edit dates follow.
        /// </summary>
        private void MovePeriod(int nMove)
        {
            if (PeriodType == ePeriodType.eCurr)
                PeriodType = ePeriodType.eSingle;

            DateFrom = dtFromEdit = AddPeriod(DateFrom, nMove);
            // For months the end is snapped to the last day at 23:59:59.900. For example, an end
            // on the 30th moved into a 31-day month becomes the 31st instead of staying on the
            // 30th.
            DateTo = dtToEdit = AddPeriod(DateTo, nMove, true);

            CheckCurrPeriod();
        }

        private DateTime AddPeriod(DateTime dt, int nMove, bool bTo = false)
        {
            var result = dt;

            // Dates at MinValue or MaxValue, as set for whole life, are returned unchanged so
            // adding cannot overflow. Whole life also has no case below.
            if (dt > DateTime.MinValue && dt < DateTime.MaxValue)
                switch (Period)
                {
                    case ePeriod.eDay:
                        result = dt.AddDays(nMove);
                        break;
                    case ePeriod.eWeek:
                        result = dt.AddDays(nMove * 7);
                        break;
                    case ePeriod.eMonth:
                        result = dt.AddMonths(nMove);
                        if (bTo)
                        {
                            result = new DateTime(result.Year, result.Month, DateTime.DaysInMonth(result.Year, result.Month), 23, 59, 59);
                            result = result.AddMilliseconds(900);
                        }
                        break;
                    case ePeriod.eYear:
                        result = dt.AddYears(nMove);
                        break;
                }

            return result;
        }

        /// <summary>
        /// Truncates the start to midnight. Outside from-to mode the end is set to the same day,
        /// giving a one-day range.
        /// </summary>
        public void SetDayFrom(DateTime dt)
        {
            DateFrom = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
            dtFromEdit = DateFrom;
            if (PeriodType != ePeriodType.eFromTo)
                SetDayTo(DateFrom);

            CheckCurrPeriod();
        }

        public void SetDayTo(DateTime dt)
        {
            // The end becomes that day at 23:59:59.900. No current-period check happens here.
            DateTo = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
            DateTo = DateTo.AddMilliseconds(900);
            dtToEdit = DateTo;
        }

        /// <summary>
        /// Keeps DateFrom's year. dtFromEdit keeps its day clamped to the new month's length; for
        /// example, day 31 moved into a 30-day month becomes day 30.
        /// </summary>
        public void SetMonthFrom(int nMonth)
        {
            DateFrom = new DateTime(DateFrom.Year, nMonth, 1, 0, 0, 0);
            var days = DateTime.DaysInMonth(DateFrom.Year, DateFrom.Month);
            dtFromEdit = new DateTime(DateFrom.Year, DateFrom.Month, dtFromEdit.Day > days ? days : dtFromEdit.Day, 0, 0, 0);

            if (PeriodType != ePeriodType.eFromTo)
                SetMonthTo(nMonth);

            CheckCurrPeriod();
        }

        public void SetMonthTo(int nMonth)
        {
            // Uses DateFrom's year, not DateTo's, so the start should be set first.
            DateTo = new DateTime(DateFrom.Year, nMonth, 1, 0, 0, 0);
            DateTo = DateTo.AddMonths(1);
            DateTo = DateTo.AddMilliseconds(-100);
            var days = DateTime.DaysInMonth(DateTo.Year, DateTo.Month);
            // The edit end keeps its day, clamped to the month's length, then moves to
            // 23:59:59.900 of that day through the next two steps.
            dtToEdit = new DateTime(DateTo.Year, DateTo.Month, dtToEdit.Day > days ? days : dtToEdit.Day, 0, 0, 0);
            dtToEdit = dtToEdit.AddDays(1);
            dtToEdit = dtToEdit.AddMilliseconds(-100);
        }

        public void SetYearFrom(int nYear)
        {
            DateFrom = new DateTime(nYear, 1, 1, 0, 0, 0);
            // Keeps the edit month and clamps the day. For example, February 29 becomes the 28th
            // when the new year is not a leap year.
            dtFromEdit = new DateTime(DateFrom.Year, dtFromEdit.Month, Math.Min(dtFromEdit.Day, DateTime.DaysInMonth(DateFrom.Year, dtFromEdit.Month)), 0, 0, 0);
            if (PeriodType != ePeriodType.eFromTo)
                SetYearTo(nYear);

            CheckCurrPeriod();
        }

        public void SetYearTo(int nYear)
        {
            DateTo = new DateTime(nYear, 1, 1, 0, 0, 0);
            DateTo = DateTo.AddYears(1);
            DateTo = DateTo.AddMilliseconds(-100);
            dtToEdit = new DateTime(DateTo.Year, dtToEdit.Month, Math.Min(dtToEdit.Day, DateTime.DaysInMonth(DateTo.Year, dtToEdit.Month)), 0, 0, 0);

            dtToEdit = dtToEdit.AddDays(1);
            dtToEdit = dtToEdit.AddMilliseconds(-100);
        }

        /// <summary>
        /// Call after Period has changed. The start comes from today for eCurr, otherwise from
        /// dtFromEdit, and is then aligned to the new unit.
        /// </summary>
        public void PeriodChanged()
        {
            var startDate = PeriodType == ePeriodType.eCurr ? new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0) : dtFromEdit;

            switch (Period)
            {
                case ePeriod.eDay:
                    DateFrom = startDate;
                    // A day range keeps the edited end only in from-to mode. Otherwise it covers
                    // the single start day.
                    if (PeriodType == ePeriodType.eFromTo)
                        DateTo = dtToEdit;
                    else
                    {
                        DateTo = DateFrom.AddDays(1);
                        DateTo = DateTo.AddMilliseconds(-100);
                    }

                    break;
                case ePeriod.eWeek:
                    // A week is always Monday through Sunday from the start date, whatever the
                    // period type.
                    DateFrom = GetFirstWeekDay(startDate);
                    DateTo = DateFrom.AddDays(7);
                    DateTo = DateTo.AddMilliseconds(-100);
                    break;
                case ePeriod.eMonth:
                    DateFrom = new DateTime(startDate.Year, startDate.Month, 1, 0, 0, 0);
                    if (PeriodType == ePeriodType.eFromTo)
                        DateTo = new DateTime(dtToEdit.Year, dtToEdit.Month, 1, 0, 0, 0);
                    else
                        DateTo = DateFrom;
                    DateTo = DateTo.AddMonths(1);
                    DateTo = DateTo.AddMilliseconds(-100);
                    break;
                case ePeriod.eYear:
                    DateFrom = new DateTime(startDate.Year, 1, 1, 0, 0, 0);
                    if (PeriodType == ePeriodType.eFromTo)
                        DateTo = new DateTime(dtToEdit.Year, 1, 1, 0, 0, 0);
                    else
                        DateTo = DateFrom;
                    DateTo = DateTo.AddYears(1);
                    DateTo = DateTo.AddMilliseconds(-100);
                    break;
                case ePeriod.eLife:
                    // Whole life spans the full DateTime range, which AddPeriod then leaves
                    // unchanged.
                    DateFrom = DateTime.MinValue;
                    DateTo = DateTime.MaxValue;
                    break;
            }
        }

        /// <summary>
        /// Returns false and switches to single when a current period's start no longer matches
        /// today. Day and week compare the full date, month compares the year and month, and year
        /// compares only the year. Returns true for all other types.
        /// </summary>
        public bool CheckCurrPeriod()
        {
            var bResult = true;

            if (PeriodType == ePeriodType.eCurr)
            {
                var dtNow = DateTime.Now;
                if (((Period == ePeriod.eDay || Period == ePeriod.eWeek) && (DateFrom.Year != dtNow.Year || DateFrom.Month != dtNow.Month || DateFrom.Day != dtNow.Day)) ||
                    (Period == ePeriod.eMonth && (DateFrom.Year != dtNow.Year || DateFrom.Month != dtNow.Month)) ||
                    (Period == ePeriod.eYear && DateFrom.Year != dtNow.Year))
                {
                    PeriodType = ePeriodType.eSingle;
                    bResult = false;
                }
            }

            return bResult;
        }

        /// <summary>
        /// Returns the Monday on or before dt, keeping the time of day. Sunday (0) goes back 6
        /// days. Wednesday (3) becomes 2 and goes back 2 days.
        /// </summary>
        private DateTime GetFirstWeekDay(DateTime dt)
        {
            var dow = (int) dt.DayOfWeek;
            if (dow == 0)
                dow = 6;
            else
                dow--;

            return dt.AddDays(-dow);
        }
    }
}
