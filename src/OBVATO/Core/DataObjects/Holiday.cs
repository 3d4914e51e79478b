/*
 * Turns a holiday's stored attributes into its date for a given year. GetDate switches on Type:
 * month rules go to GetDayOfWeekInMonth, date rules walk day by day from a reference, calculated
 * rules offset GetEasterSunday, and every other value rebuilds the fixed date. Only the month and
 * day of the stored dates are used, since the year is always replaced by the requested one. The
 * properties read and write the BusinessObject attribute collection, and GetDAInstance gives the
 * DAHoliday access that the base class uses to load and save.
 */
using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A holiday and the rule that gives its date each year: a fixed date (moved to the
    /// alternative date when it falls on a Sunday), the nth day of the week of a month
    /// (RelativeCount from the start, or from the end when negative), the nth day of the week
    /// before (negative count) or after a date, or a day computed from Easter Sunday (RelativeCount
    /// days away).
    /// </summary>
    public class Holiday : BusinessObject
    {
        public Holiday(Context context = null) : base(context)
        {
        }

        public Holiday(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Holiday(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAHoliday(Context.Storage);
        }

        public override string ToString()
        {
            return Name ?? string.Empty;
        }

        /// <summary>
        /// The date of the holiday in the year.
        /// </summary>
        public DateTime GetDate(int year)
        {
            // Any Type value outside the three named cases falls to the default branch, the
            // fixed-date rule.
            switch (Type)
            {
                case HolidayTypes.RelativeToMonth:
                    // RelativeMonth must be 1 to 12, because DateTime rejects any other month.
                    return GetDayOfWeekInMonth(year, RelativeMonth, (DayOfWeek)RelativekDay, RelativeCount);

                case HolidayTypes.RelativeToDate:
                {
                    // A missing RelativeDate falls back to DateTime.MinValue, so the reference
                    // becomes 1 January of the year.
                    DateTime reference = new DateTime(year, RelativeDate.GetValueOrDefault(DateTime.MinValue).Month, RelativeDate.GetValueOrDefault(DateTime.MinValue).Day);
                    // A negative count searches backward and zero or positive searches forward;
                    // Math.Max turns a count of 0 into 1, so at least one matching day is always
                    // found.
                    int step = RelativeCount < 0 ? -1 : 1;
                    int count = Math.Max(1, Math.Abs(RelativeCount));
                    DateTime date = reference;
                    // The reference day itself is never counted, because the first step moves off
                    // it. With RelativeCount -1 and Monday as the day, a reference that is a
                    // Monday yields the Monday seven days earlier.
                    while (count > 0)
                    {
                        date = date.AddDays(step);
                        if (date.DayOfWeek == (DayOfWeek)RelativekDay)
                            count--;
                    }
                    return date;
                }

                case HolidayTypes.Calculated:
                    // RelativeCount is an offset in days from Easter Sunday: -2 gives the Friday
                    // before, 1 the Monday after and 0 Easter Sunday itself.
                    return GetEasterSunday(year).AddDays(RelativeCount);

                default:
                {
                    // A missing FixedDate falls back to DateTime.MinValue, which gives 1 January.
                    DateTime fixedDate = FixedDate.GetValueOrDefault(DateTime.MinValue);
                    // A stored 29 February makes this constructor throw
                    // ArgumentOutOfRangeException in a year that has no such day.
                    DateTime date = new DateTime(year, fixedDate.Month, fixedDate.Day);
                    // The replacement happens only for a Sunday that has an alternative set, and
                    // the alternative date is not checked again for Sunday.
                    if (date.DayOfWeek == DayOfWeek.Sunday && AlternativeFixedDate.HasValue)
                        date = new DateTime(year, AlternativeFixedDate.Value.Month, AlternativeFixedDate.Value.Day);
                    return date;
                }
            }
        }

        private static DateTime GetDayOfWeekInMonth(int year, int month, DayOfWeek dayOfWeek, int count)
        {
            if (count < 0)
            {
                DateTime last = new DateTime(year, month, DateTime.DaysInMonth(year, month));
                while (last.DayOfWeek != dayOfWeek)
                    last = last.AddDays(-1);
                // Counting from the end: -1 keeps the last such day, -2 moves one week back (7 *
                // -1 days) and -3 moves two weeks back.
                return last.AddDays(7 * (count + 1));
            }

            DateTime first = new DateTime(year, month, 1);
            while (first.DayOfWeek != dayOfWeek)
                first = first.AddDays(1);
            // Counting from the start: 1 keeps the first such day and 2 adds 7 days, while 0
            // behaves as 1. A count larger than the month holds, such as 5 in a month with four
            // such days, runs into the next month.
            return first.AddDays(7 * (Math.Max(1, count) - 1));
        }

        /// <summary>
        /// Easter Sunday of the Gregorian calendar (anonymous algorithm).
        /// </summary>
        private static DateTime GetEasterSunday(int year)
        {
            int a = year % 19;
            int b = year / 100;
            int c = year % 100;
            int d = b / 4;
            int e = b % 4;
            int f = (b + 8) / 25;
            int g = (b - f + 1) / 3;
            int h = (19 * a + b - d - g + 15) % 30;
            int i = c / 4;
            int k = c % 4;
            int l = (32 + 2 * e + 2 * i - h - k) % 7;
            int m = (a + 11 * h + 22 * l) / 451;
            // The month and the day share the sum h + l - 7 * m + 114: its quotient by 31 is the
            // month, and its remainder plus one is the day.
            int month = (h + l - 7 * m + 114) / 31;
            int day = (h + l - 7 * m + 114) % 31 + 1;
            return new DateTime(year, month, day);
        }

        public string Name
        {
            get { return Attributes[HolidayAttributes.Name] as string; }
            set { SetAttribute(HolidayAttributes.Name, value); }
        }

        public int SystemId
        {
            // Convert.ToInt32 reads a null attribute as 0, and the other int properties below do
            // the same.
            get { return Convert.ToInt32(Attributes[HolidayAttributes.SystemId]); }
            set { SetAttribute(HolidayAttributes.SystemId, value); }
        }

        public HolidayTypes Type
        {
            get { return (HolidayTypes)Convert.ToInt32(Attributes[HolidayAttributes.Type]); }
            set { SetAttribute(HolidayAttributes.Type, (int)value); }
        }

        public DateTime? FixedDate
        {
            get { return Attributes[HolidayAttributes.FixedDate] as DateTime?; }
            set { SetNullableAttribute(HolidayAttributes.FixedDate, value); }
        }

        public DateTime? AlternativeFixedDate
        {
            get { return Attributes[HolidayAttributes.AlternativeFixedDate] as DateTime?; }
            set { SetNullableAttribute(HolidayAttributes.AlternativeFixedDate, value); }
        }

        public int RelativeMonth
        {
            get { return Convert.ToInt32(Attributes[HolidayAttributes.RelativeMonth]); }
            set { SetAttribute(HolidayAttributes.RelativeMonth, value); }
        }

        public DateTime? RelativeDate
        {
            get { return Attributes[HolidayAttributes.RelativeDate] as DateTime?; }
            set { SetNullableAttribute(HolidayAttributes.RelativeDate, value); }
        }

        /// <summary>
        /// The day of the week (DayOfWeek: 0 for Sunday).
        /// </summary>
        public int RelativekDay
        {
            get { return Convert.ToInt32(Attributes[HolidayAttributes.RelativekDay]); }
            set { SetAttribute(HolidayAttributes.RelativekDay, value); }
        }

        public int RelativeCount
        {
            get { return Convert.ToInt32(Attributes[HolidayAttributes.RelativeCount]); }
            set { SetAttribute(HolidayAttributes.RelativeCount, value); }
        }
    }
}
