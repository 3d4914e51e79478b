using System;

namespace OBVATO.Core.JobScheduler
{
    /// <summary>
    /// When a scheduled job runs (ScheduledJobDef.Schedule, JSON in its row): from Start, every
    /// Interval; with no interval, once at Start.
    /// </summary>
    public class JobSchedule
    {
        public JobSchedule()
        {
        }

        public JobSchedule(DateTime start, TimeSpan interval)
        {
            Start = start;
            Interval = interval;
        }

        public DateTime Start { get; set; }

        public TimeSpan Interval { get; set; }

        /// <summary>
        /// The first run after the given time; null when a one-time schedule has already run.
        /// </summary>
        public DateTime? GetNextOccurence(DateTime after)
        {
            if (after < Start)
                return Start;
            if (Interval <= TimeSpan.Zero)
                return null;

            long periods = (after - Start).Ticks / Interval.Ticks + 1;
            return Start.AddTicks(periods * Interval.Ticks);
        }
    }
}
