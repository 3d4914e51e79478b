/*
 * Builds a query criterion that keeps rows of one entity whose period overlaps a date range chosen
 * by the user. The period's start and end are held in two columns. Min and Max are the ends of the
 * range, and setting either one also raises a change notice for HasInput. HasInput decides whether
 * ToCriteria returns anything. CopyAttributes carries the range and the open state over from
 * another filter.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Filter on a period held in two columns (start and end): a row matches when its period meets
    /// the range, an empty end meaning the period is still open.
    /// </summary>
    public class MultiDateRangeFilter : BaseFilter, IFilter, IDateRangeFilter<DateTime>
    {
        /// <summary>
        /// Either bound may stay null, and an unset bound puts no condition on its side of the
        /// range.
        /// </summary>
        private DateTime? m_Min;
        private DateTime? m_Max;
        private readonly string m_Key;
        private readonly Enum m_Entity;
        private readonly Enum m_StartAttribute;
        private readonly Enum m_EndAttribute;

        public MultiDateRangeFilter(string name, string key, Enum entity, Enum startAttribute, Enum endAttribute)
            : base(name)
        {
            m_Key = key;
            m_Entity = entity;
            m_StartAttribute = startAttribute;
            m_EndAttribute = endAttribute;
        }

        public DateTime? Min
        {
            get { return m_Min; }
            set
            {
                // HasInput is notified only when SetProperty reports a change, so assigning the
                // same date again raises no extra notice.
                if (SetProperty(ref m_Min, value))
                    NotifyPropertyChanged(nameof(HasInput));
            }
        }

        public DateTime? Max
        {
            get { return m_Max; }
            set
            {
                if (SetProperty(ref m_Max, value))
                    NotifyPropertyChanged(nameof(HasInput));
            }
        }

        public string Key => m_Key;
        public string GroupKey { get; set; }
        public string GroupName { get; set; }
        public string FilterType => "MultiDateRangeFilter";
        public bool HasInput => Min.HasValue || Max.HasValue;
        /// <summary>
        /// This is always true here, so the filter never reports a lack of matches, and the
        /// SetHasMatches overloads only raise notices.
        /// </summary>
        public bool HasMatches => true;
        public bool CanExclude { get; set; }
        public Enum Entity => m_Entity;

        /// <summary>
        /// The start column.
        /// </summary>
        public Enum Attribute => m_StartAttribute;
        public Enum EndAttribute => m_EndAttribute;
        public Enum AsAlias { get; set; }
        public string TableAlias { get; set; }

        public ICriteria ToCriteria()
        {
            // With neither bound set, callers get null rather than an empty Criteria.
            if (!HasInput)
                return null;

            // With Min 1 Jan and Max 31 Mar, a row that starts 10 Feb with no end is kept. A row
            // that ran 1 to 20 Dec of the year before fails the end test. A row that starts after
            // 31 Mar fails the bound that DateRangeFilter.UpperBound builds on the start column.
            Criteria criteria = new Criteria();
            // Started before the end of the range.
            if (Max.HasValue)
                criteria.Add(DateRangeFilter.UpperBound(Entity, m_StartAttribute, Max.Value, TableAlias), Criteria.LogicalOperartors.And);
            // Not ended before the start of the range.
            if (Min.HasValue)
            {
                // The two end tests sit in their own Criteria, joined by Or, so that once added
                // with And they read as (end is null or end >= Min) and do not mix with the start
                // test.
                Criteria endCriteria = new Criteria();
                endCriteria.Add(new Criterion(Entity, m_EndAttribute, null, Criterion.Operators.IsNull, TableAlias), Criteria.LogicalOperartors.Or);
                endCriteria.Add(new Criterion(Entity, m_EndAttribute, Min.Value, Criterion.Operators.GreaterThanOrEqual, TableAlias), Criteria.LogicalOperartors.Or);
                criteria.Add(endCriteria, Criteria.LogicalOperartors.And);
            }
            return criteria;
        }

        /// <summary>
        /// Raises notices for HasMatches and HasInput so that bound views re-read both.
        /// </summary>
        public void SetHasMatches(List<JCAttributeCollection> results)
        {
            NotifyPropertyChanged(nameof(HasMatches));
            NotifyPropertyChanged(nameof(HasInput));
        }

        public void SetHasMatches(bool hasMatch)
        {
            NotifyPropertyChanged(nameof(HasMatches));
        }

        public void CopyAttributes(IFilter filter)
        {
            // Only a date range filter over DateTime supplies the bounds, while IsOpen is copied
            // from any filter.
            if (filter is IDateRangeFilter<DateTime> range)
            {
                Min = range.Min;
                Max = range.Max;
            }
            IsOpen = filter.IsOpen;
        }
    }
}
