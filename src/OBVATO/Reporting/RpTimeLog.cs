/*
 * Carries one logged time entry for reports, with activity, user, date, duration and matter
 * fields. From LogDate it derives a year-week label and the Sunday that starts the entry's week.
 * RpTimeLogCollection is a plain list of such entries.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;

namespace OBVATO.Reporting
{
    /// <summary>
    /// This reporting object has the goal of being aggregated with a ReportGenarator object. It has equivalenc for needed fields in rpFT, rdNFO, rdpFO, rdNFO, rdComplement
    /// </summary>
    public class RpTimeLog
    {
        public string ActivityId { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string UserName { get; set; }
        public DateTime LogDate { get; set; }
        public double Duration { get; set; }
        public string Week
        {
            get
            {
                int year = LogDate.Year;
                // With FirstFullWeek and a Sunday start, days before the year's first full
                // Sunday-started week count as the last week of the previous year, numbered 52 or
                // 53.
                int week = System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(LogDate, System.Globalization.CalendarWeekRule.FirstFullWeek, DayOfWeek.Sunday);

                // Corrects the year for those early days. When a year starts on a Saturday,
                // January 1 gets week 52 or 53, so the label takes the previous year instead of
                // pairing the current year with a late week.
                if (week > 2 && LogDate.DayOfYear < 7) year--;
                return year + "-" + week.ToString("00");
            }
        }

        public DateTime WeekStart
        {
            get
            {
                // DayOfWeek numbers Sunday as 0, so the difference is the count of days since
                // Sunday; a Wednesday (3) moves back 3 days, and the time of day is kept.
                DayOfWeek currentDay = LogDate.DayOfWeek;
                DayOfWeek weekStart = DayOfWeek.Sunday;

                if (currentDay == weekStart) return LogDate;
                else return LogDate.AddDays(-(currentDay - weekStart));
            }
        }

        #region Matter
        public int MatterId { get; set; }
        public string MatterNumber { get; set; }
        public string MatterDesc { get; set; }
        #endregion

        public string ActivityState { get; set; }
    }

    public class RpTimeLogCollection : List<RpTimeLog>
    {

    }
}
