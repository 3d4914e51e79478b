using System;
using System.Globalization;

namespace OBVATO.Utilities.Extensions
{
    public static class DateTimeExtension
    {
        /// <summary>
        /// The later of the two dates; a missing date is ignored, so both missing give null.
        /// </summary>
        public static DateTime? GetNewest(this DateTime? date, DateTime? other)
        {
            if (date == null)
            {
                return other;
            }
            if (other == null)
            {
                return date;
            }
            return date.Value >= other.Value ? date : other;
        }

        /// <summary>
        /// The earlier of the two dates; a missing date is ignored, so both missing give null.
        /// </summary>
        public static DateTime? GetOldest(this DateTime? date, DateTime? other)
        {
            if (date == null)
            {
                return other;
            }
            if (other == null)
            {
                return date;
            }
            return date.Value <= other.Value ? date : other;
        }

        public static DateTime GetNewest(this DateTime date, DateTime other)
        {
            return date >= other ? date : other;
        }

        public static DateTime? GetNewest(this DateTime date, DateTime? other)
        {
            return GetNewest((DateTime?)date, other);
        }

        public static DateTime? GetOldest(this DateTime date, DateTime? other)
        {
            return GetOldest((DateTime?)date, other);
        }

        public static DateTime GetOldest(this DateTime date, DateTime other)
        {
            return date <= other ? date : other;
        }

        public static DateTime FirstDayOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1, 0, 0, 0, date.Kind);
        }

        public static DateTime LastDayOfMonth(this DateTime date)
        {
            return date.FirstDayOfMonth().AddMonths(1).AddDays(-1);
        }

        /// <summary>
        /// The first day of the week of the date, weeks starting on firstDay.
        /// </summary>
        public static DateTime FirstDayOfWeek(this DateTime date, DayOfWeek firstDay)
        {
            int offset = ((int)date.DayOfWeek - (int)firstDay + 7) % 7;
            return date.Date.AddDays(-offset);
        }

        public static DateTime LastDayOfWeek(this DateTime date, DayOfWeek firstDay)
        {
            return date.FirstDayOfWeek(firstDay).AddDays(6);
        }

        /// <summary>
        /// The date in the short date pattern of the culture.
        /// </summary>
        public static string ToShortFormat(this DateTime date, CultureInfo culture)
        {
            return date.ToString("d", culture ?? CultureInfo.CurrentCulture);
        }
    }
}
