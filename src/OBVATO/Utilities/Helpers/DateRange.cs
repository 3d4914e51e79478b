/*
 * Models a date range whose Start or End may be null, meaning open on that side. It offers
 * membership and overlap tests, in-place union and intersection, merging of a set of ranges, and
 * splitting by calendar year. Comparisons go through ComputedStart and ComputedEnd, which stand in
 * DateTime.MinValue and MaxValue for null bounds. Merge builds on IsTouching and Union, and
 * IsTouching on Include.
 */
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Utilities.Helpers
{
    public class DateRange
    {
        public DateRange()
        {
        }

        public DateRange(DateTime? start = null, DateTime? end = null)
        {
            Start = start;
            End = end;
        }

        /// <summary>
        /// A null Start acts as DateTime.MinValue and a null End as MaxValue, so an open side
        /// includes every date in that direction.
        /// </summary>
        protected DateTime ComputedStart
        { get { return Start ?? DateTime.MinValue; } }
        protected DateTime ComputedEnd
        { get { return End ?? DateTime.MaxValue; } }

        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }

        public Boolean Include(DateTime? date, Boolean endInclusive = true, Boolean startInclusive = true)
        {
            if (date != null)
            {
                // With the default flags both bounds are inclusive: for 2020-01-01..2020-12-31,
                // the date 2020-12-31 is included, but not when endInclusive is false.
                return (startInclusive ? date >= ComputedStart : date > ComputedStart) && (endInclusive ? date <= ComputedEnd : date < ComputedEnd);
            }
            else
            {
                // A null date counts as included only when the range is open on both sides.
                return ((Start == null) && (End == null));
            }
        }

        public Boolean IsTouching(DateRange range, Boolean endInclusive = true, Boolean startInclusive = true)
        {
            // Two ranges touch when any bound of one lies in the other. For the End checks the two
            // flags are passed in swapped positions.
            return range.Include(this.Start, endInclusive, startInclusive)
                || range.Include(this.End, startInclusive, endInclusive)
                || this.Include(range.Start, endInclusive, startInclusive)
                || this.Include(range.End, startInclusive, endInclusive);
        }

        public bool IsSpecificTime 
        {
            get
            {
                if (Start == null || End == null)
                {
                    return false;
                }
                // Equal, non-null bounds denote a single instant; an open range never does.
                return Start.Value == End.Value;
            }
        }

        public bool IsEmpty
        {
            get
            {
                if (Start == null || End == null)
                {
                    return false;
                }
                // Only a range with both bounds set and Start after End counts as empty; open
                // ranges never do.
                return Start.Value > End.Value;
            }
        }

        public void Union(DateRange range)
        {
            // A bound stays set only when both ranges have it, so an open side on either range
            // makes the union open on that side.
            Start = ((Start != null) && (range.Start != null) ? Start.GetOldest(range.Start) : null);
            End = ((End != null) && (range.End != null) ? End.GetNewest(range.End) : null);
        }

        public void Intersect(DateRange range)
        {
            // A bound becomes null only when both ranges are open on that side; otherwise
            // GetNewest or GetOldest combine the two values, one of which may be null.
            Start = ((Start != null) || (range.Start != null) ? Start.GetNewest(range.Start) : null);
            End = ((End != null) || (range.End != null) ? End.GetOldest(range.End) : null);
        }

        public static IEnumerable<DateRange> Merge(IEnumerable<DateRange> ranges)
        {
            // Zero or one range is returned as given, not copied.
            if (ranges.Count() <= 1)
            {
                return ranges;
            }

            List<DateRange> result = new List<DateRange>();
            foreach (DateRange range in ranges)
            {
                // Look for him in the output collection.
                DateRange existing = result.FirstOrDefault(x => x.IsTouching(range));
                if (existing != null)
                {
                    existing.Union(range);
                }
                else
                {
                    result.Add(new DateRange(range.Start, range.End));
                }
            }
            // One pass can leave output ranges that touch after their unions. Example: [1,2],
            // [5,6], [2,5] gives [1,5] and [5,6] in the first pass; 2 outputs from 3 inputs
            // triggers another pass, which gives [1,6]. Recursion stops when a pass merges nothing
            // or leaves a single range.
            if (ranges.Count() != result.Count && result.Count > 1)
            {
                return Merge(result);
            }
            return result;
        }

        public IEnumerable<DateRange> SplitByYear()
        {
            List<DateRange> result = new List<DateRange>();

            // Years come from the computed bounds, so an open Start counts from year 1 and the
            // loop makes one piece per year from there.
            int numYears = ComputedEnd.Year - ComputedStart.Year;
            if (numYears == 0)
            {
                // A range within one calendar year is returned as the same instance, not a copy.
                result.Add(this);
            }
            else
            {
                // Example: 2019-06-01..2021-03-01 gives [2019-06-01, 2020-01-01], [2020-01-01,
                // 2021-01-01] and [2021-01-01, 2021-03-01]; adjacent pieces share their boundary
                // date.
                for (int i = 0; i <= numYears; i++)
                {
                    int year = ComputedStart.Year + i;
                    DateTime nextYear = new DateTime(year, 1, 1);
                    DateTime followingYear = new DateTime(year + 1, 1, 1);
                    if (year == ComputedStart.Year)
                    {
                        result.Add(new DateRange(ComputedStart, followingYear));
                        if (End == null)
                        {
                            // An open end gives one open piece after the first year.
                            result.Add(new DateRange(followingYear, null));
                            break;
                        }
                    }
                    else if (year == ComputedEnd.Year && ComputedEnd != nextYear)
                    {
                        result.Add(new DateRange(nextYear, ComputedEnd));
                    }
                    else
                    {
                        if (ComputedEnd != nextYear)
                        {
                            result.Add(new DateRange(nextYear, followingYear));
                        }
                    }
                }
            }
            return result;
        }
    }
}
