/*
 * Builds Filter.Criteria that restrict an entity's date attributes to a DateRange, plus extension
 * methods that AND the result into an existing filter. The single-column builder treats the range
 * end as a whole day. The two-column builders test whether a record's start and end period
 * overlaps the range or lies wholly outside it, with null columns handled explicitly. JoinCriteria
 * ANDs several optional filters together, skipping null and empty ones.
 */
using OBVATO.Core.Filter;
using System;
using System.Linq;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Core.BusinessTools
{
    public static class BTCriteria
    {
        /// <summary>
        /// Start is inclusive as given. End covers its whole day: an End of the 15th at 14:30 is
        /// cut to midnight and moved to the 16th, giving attribute &lt; 16th 00:00.
        /// </summary>
        public static Criteria BuildDateRangeCriteria(Enum entity, Enum attribute, DateRange range)
        {
            Criteria criteria = new Criteria();
            if (range!=null && (range.Start.HasValue ||range.End.HasValue))
            {
                if(range.Start.HasValue)
                    criteria.Add(new Criterion(entity, attribute, range.Start.Value, Criterion.Operators.GreaterThanOrEqual), Criteria.LogicalOperartors.And);

                if (range.End.HasValue)
                    criteria.Add(new Criterion(entity, attribute, range.End.Value.Date.AddDays(1), Criterion.Operators.LessThan), Criteria.LogicalOperartors.And);
            }
            else
            {
                // With no range or no bound set, a value is still required, so rows whose
                // attribute is null are excluded.
                criteria.Add(new Criterion(entity, attribute, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
            }
            return criteria;
        }

        public static Criteria BuildMultiDateRangeCriteria(
            Enum entity,
            Enum startAttribute,
            Enum endAttribute,
            DateRange range,
            bool endInclusive = true,
            bool startInclusive = true)
        {
            // A missing or empty range gives null rather than the IsNotNull fallback used by
            // BuildDateRangeCriteria.
            if (range == null || range.IsEmpty)
            {
                return null;
            }

            Criteria criteria = new Criteria();

            Criteria rangeStartCriteria = new Criteria();

            // A record overlaps when its end is at or after range start (> when endInclusive is
            // false) or it has no end, and its start is before the bound below or it has no start.
            // The two groups are ANDed.
            if (range.Start.HasValue)
            {
                Criterion.Operators op = endInclusive ? Criterion.Operators.GreaterThanOrEqual : Criterion.Operators.GreaterThan;
                rangeStartCriteria.Add(new Criterion(entity, endAttribute, range.Start.Value, op), Criteria.LogicalOperartors.Or);
                rangeStartCriteria.Add(new Criterion(entity, endAttribute, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);
                criteria.Add(rangeStartCriteria, Criteria.LogicalOperartors.And);
            }

            Criteria rangeEndCriteria = new Criteria();

            if (range.End.HasValue)
            {
                // With startInclusive, the bound is End plus one day and keeps its time, since
                // .Date is not applied; without it, the start must be strictly before End.
                DateTime date = startInclusive ? range.End.Value.AddDays(1) : range.End.Value;
                rangeEndCriteria.Add(new Criterion(entity, startAttribute, date, Criterion.Operators.LessThan), Criteria.LogicalOperartors.Or);
                rangeEndCriteria.Add(new Criterion(entity, startAttribute, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);
                criteria.Add(rangeEndCriteria, Criteria.LogicalOperartors.And);
            }

            return criteria;
        }

        public static void AddDateRangeCriteria(this Criteria filter, Enum entity, Enum attribute, DateRange range)
        {
            filter.Add(BuildDateRangeCriteria(entity, attribute, range), Criteria.LogicalOperartors.And);
        }

        public static void AddMultiDateRangeCriteria(this Criteria filter, Enum entity, Enum startAttribute, Enum endAttribute, DateRange range, bool endInclusive = true, bool startInclusive = true)
        {
            filter.Add(BuildMultiDateRangeCriteria(entity, startAttribute, endAttribute, range, endInclusive, startInclusive), Criteria.LogicalOperartors.And);
        }

        /// <summary>
        /// Drops null and empty filters. If none are left, the result is null. One is returned as
        /// is, and two or more are ANDed in a new group, so (null, A, B) gives (A And B).
        /// </summary>
        public static ICriteria JoinCriteria(params ICriteria[] filters)
        {
            var joinedCriterias = filters.Where(x => x != null && !x.IsEmpty);
            if(joinedCriterias.Count()<=1)
            {
                var ret = joinedCriterias.FirstOrDefault();
                // A lone Criteria holding any Or-joined item is nested as one child of an And
                // group rather than returned as a flat list.
                if(ret is Criteria)
                {
                    var criteria = ret as Criteria;
                    if (criteria.Criterions.Any(x=>x.Item2==Criteria.LogicalOperartors.Or))
                    {
                        var group = new Criteria();
                        group.Add(criteria, Criteria.LogicalOperartors.And);
                        ret = group;
                    }

                }

                return ret;
            }
            else
            {
                var group = new Criteria();
                foreach (var criteria in joinedCriterias)
                {
                    group.Add(criteria, Criteria.LogicalOperartors.And);
                }

                return group;
            }
        }

        /// <summary>
        /// Matches records lying wholly outside the range. Either the end column is set and before
        /// Start (&lt;= when endInclusive is false), or the start column is set and after End
        /// (&gt;= when startInclusive is false). Null columns never count as outside on their side.
        /// </summary>
        public static Criteria BuildOutsideMultiDateRangeCriteria(
            Enum entity,
            Enum startAttribute,
            Enum endAttribute,
            DateRange range,
            bool endInclusive = true,
            bool startInclusive = true)
        {
            if (range == null || range.IsEmpty)
            {
                return null;
            }

            Criteria criteria = new Criteria();

            Criteria rangeStartCriteria = new Criteria();

            if (range.Start.HasValue)
            {
                Criterion.Operators op = endInclusive ? Criterion.Operators.LessThan : Criterion.Operators.LessThanOrEqual;
                rangeStartCriteria.Add(new Criterion(entity, endAttribute, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
                rangeStartCriteria.Add(new Criterion(entity, endAttribute, range.Start.Value, op), Criteria.LogicalOperartors.And);
                criteria.Add(rangeStartCriteria, Criteria.LogicalOperartors.And);
            }

            Criteria rangeEndCriteria = new Criteria();

            if (range.End.HasValue)
            {
                Criterion.Operators op = startInclusive ? Criterion.Operators.GreaterThan : Criterion.Operators.GreaterThanOrEqual;
                rangeEndCriteria.Add(new Criterion(entity, startAttribute, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
                rangeEndCriteria.Add(new Criterion(entity, startAttribute, range.End.Value, op), Criteria.LogicalOperartors.And);
                // This group joins with Or, so either side alone qualifies. End is compared
                // directly with no day added.
                criteria.Add(rangeEndCriteria, Criteria.LogicalOperartors.Or);
            }

            return criteria;
        }

        public static void AddOutsideMultiDateRangeCriteria(this Criteria filter, Enum entity, Enum startAttribute, Enum endAttribute, DateRange range, bool endInclusive = true, bool startInclusive = true)
        {
            filter.Add(BuildOutsideMultiDateRangeCriteria(entity, startAttribute, endAttribute, range, endInclusive, startInclusive), Criteria.LogicalOperartors.And);
        }

    }
}
