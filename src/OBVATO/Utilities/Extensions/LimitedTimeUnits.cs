using System;

namespace OBVATO.Utilities.Extensions
{
    /// <summary>
    /// The units a delay of a timetable can be given in (the units of TimeUnits a screen offers
    /// for it, under the same values).
    /// </summary>
    public enum LimitedTimeUnits
    {
        Hours = TimeUnits.Hours,
        Days = TimeUnits.Days,
        Weeks = TimeUnits.Weeks,
        Months = TimeUnits.Months,
        Years = TimeUnits.Years,
    }

    /// <summary>
    /// Conversions between TimeUnits and LimitedTimeUnits, and a date moved by a delay in a unit.
    /// </summary>
    public static class TimeUnitsExtension
    {
        /// <summary>
        /// The unit among the limited ones: the same unit, days for a unit shorter than an hour
        /// or unknown.
        /// </summary>
        public static LimitedTimeUnits GetLimitedTimeUnits(this TimeUnits unit)
        {
            switch (unit)
            {
                case TimeUnits.Hours:
                case TimeUnits.Days:
                case TimeUnits.Weeks:
                case TimeUnits.Months:
                case TimeUnits.Years:
                    return (LimitedTimeUnits)(int)unit;
                default:
                    return LimitedTimeUnits.Days;
            }
        }

        public static TimeUnits GetTimeUnits(this LimitedTimeUnits unit)
        {
            return (TimeUnits)(int)unit;
        }

        /// <summary>
        /// The date moved by the amount of the unit (back when negative). Months and years move by
        /// calendar months and years, their fraction by 30 and 365 days; an unknown unit or a date
        /// (Absolute) leave the date as it is.
        /// </summary>
        public static DateTime Add(this DateTime date, decimal amount, TimeUnits unit)
        {
            switch (unit)
            {
                case TimeUnits.Milliseconds:
                    return date.AddMilliseconds((double)amount);
                case TimeUnits.Seconds:
                    return date.AddSeconds((double)amount);
                case TimeUnits.Minutes:
                    return date.AddMinutes((double)amount);
                case TimeUnits.Hours:
                    return date.AddHours((double)amount);
                case TimeUnits.Days:
                    return date.AddDays((double)amount);
                case TimeUnits.Weeks:
                    return date.AddDays((double)(amount * 7));
                case TimeUnits.Months:
                    {
                        decimal whole = decimal.Truncate(amount);
                        return date.AddMonths((int)whole).AddDays((double)((amount - whole) * 30));
                    }
                case TimeUnits.Years:
                    {
                        decimal whole = decimal.Truncate(amount);
                        return date.AddYears((int)whole).AddDays((double)((amount - whole) * 365));
                    }
                default:
                    return date;
            }
        }
    }
}
