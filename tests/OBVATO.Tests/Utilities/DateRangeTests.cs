/*
 * Checks DateRange's in-place Union and Intersect, where a null Start or End is an open bound, and
 * the static Merge that joins overlapping ranges. D keeps every date in one month, so only the day
 * number varies.
 */
using System;
using System.Linq;
using OBVATO.Utilities.Helpers;
using Xunit;

namespace OBVATO.Tests.Utilities
{
    public class DateRangeTests
    {
        private static DateTime D(int day) => new DateTime(2024, 3, day);

        [Fact]
        public void UnionWidensAndAnOpenBoundStaysOpen()
        {
            var range = new DateRange(D(5), D(10));
            range.Union(new DateRange(D(1), D(7)));
            Assert.Equal(D(1), range.Start);
            Assert.Equal(D(10), range.End);

            // A union with an open end leaves End null, because an open bound outlasts any date.
            range.Union(new DateRange(D(2), null));
            Assert.Equal(D(1), range.Start);
            Assert.Null(range.End);
        }

        [Fact]
        public void IntersectNarrowsAndAnOpenBoundTakesTheOtherOne()
        {
            // A null Start is open here, and intersecting replaces it with the other range's
            // start.
            var range = new DateRange(null, D(20));
            range.Intersect(new DateRange(D(3), D(25)));
            Assert.Equal(D(3), range.Start);
            Assert.Equal(D(20), range.End);

            // Day 21 onward lies past End at day 20, so the ranges don't meet and IsEmpty reports
            // the result as empty.
            range.Intersect(new DateRange(D(21), D(22)));
            Assert.True(range.IsEmpty);
        }

        [Fact]
        public void MergeJoinsTouchingRangesUntilNoneTouch()
        {
            // Input order doesn't matter. The ranges 1-3 and 5-7 don't touch each other, but 2-6
            // overlaps both, so all three become 1-7, while 20-21 stays alone.
            var merged = DateRange.Merge(new[] { new DateRange(D(1), D(3)), new DateRange(D(5), D(7)), new DateRange(D(2), D(6)), new DateRange(D(20), D(21)) }).ToList();

            Assert.Equal(2, merged.Count);
            Assert.Contains(merged, x => x.Start == D(1) && x.End == D(7));
            Assert.Contains(merged, x => x.Start == D(20) && x.End == D(21));
        }
    }
}
