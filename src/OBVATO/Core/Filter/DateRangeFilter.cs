using System;
using System.Collections.Generic;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Filter on one date column between two optional bounds; a bound left empty leaves that side
    /// open. A bound without a time of day takes the whole day.
    /// </summary>
    public class DateRangeFilter : BaseFilter, IFilter, IDateRangeFilter<DateTime>
    {
        private DateTime? m_Min;
        private DateTime? m_Max;
        private readonly string m_Key;
        private readonly Enum m_Entity;
        private readonly Enum m_Attribute;

        public DateRangeFilter(string name, string key, Enum entity, Enum attribute)
            : base(name)
        {
            m_Key = key;
            m_Entity = entity;
            m_Attribute = attribute;
        }

        public DateTime? Min
        {
            get { return m_Min; }
            set
            {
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
        public virtual string FilterType => "DateRangeFilter";
        public bool HasInput => Min.HasValue || Max.HasValue;
        public bool HasMatches => true;
        public bool CanExclude { get; set; }
        /// <summary>
        /// The bounds are days: the column's time of day is not compared.
        /// </summary>
        public bool DateOnly { get; set; }
        public Enum Entity => m_Entity;
        public Enum Attribute => m_Attribute;
        public Enum AsAlias { get; set; }
        public string TableAlias { get; set; }

        public virtual ICriteria ToCriteria()
        {
            if (!HasInput)
                return null;

            Criteria criteria = new Criteria();
            if (Min.HasValue)
                criteria.Add(new Criterion(Entity, Attribute, DateOnly ? Min.Value.Date : Min.Value, Criterion.Operators.GreaterThanOrEqual, TableAlias), Criteria.LogicalOperartors.And);
            if (Max.HasValue)
                criteria.Add(UpperBound(Entity, Attribute, DateOnly ? Max.Value.Date : Max.Value, TableAlias), Criteria.LogicalOperartors.And);
            return criteria;
        }

        /// <summary>
        /// A bound at midnight stands for the whole day, so the column must be before the next day.
        /// </summary>
        internal static Criterion UpperBound(Enum entity, Enum attribute, DateTime max, string tableAlias)
        {
            if (max.TimeOfDay == TimeSpan.Zero)
                return new Criterion(entity, attribute, max.AddDays(1), Criterion.Operators.LessThan, tableAlias);
            return new Criterion(entity, attribute, max, Criterion.Operators.LessThanOrEqual, tableAlias);
        }

        /// <summary>
        /// A range has no items to mark: the match state only follows the bounds.
        /// </summary>
        public virtual void SetHasMatches(List<JCAttributeCollection> results)
        {
            NotifyPropertyChanged(nameof(HasMatches));
            NotifyPropertyChanged(nameof(HasInput));
        }

        public void SetHasMatches(bool hasMatch)
        {
            NotifyPropertyChanged(nameof(HasMatches));
        }

        public virtual void CopyAttributes(IFilter filter)
        {
            if (filter is IDateRangeFilter<DateTime> range)
            {
                Min = range.Min;
                Max = range.Max;
            }
            IsOpen = filter.IsOpen;
        }
    }
}
