using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Filter on the day of the year of a date column (e.g. a financial year end), whatever its
    /// year: only the month and day of the bounds count, and a range whose start comes after its
    /// end wraps over the new year.
    /// </summary>
    public class DayOfYearRangeFilter : DateRangeFilter
    {
        public DayOfYearRangeFilter(string name, string key, Enum entity, Enum attribute)
            : base(name, key, entity, attribute)
        {
        }

        /// <summary>
        /// The context the filter was created for.
        /// </summary>
        public Context Context { get; set; }

        public override string FilterType => "DayOfYearRangeFilter";

        public override ICriteria ToCriteria()
        {
            if (!HasInput)
                return null;
            return new DayOfYearCriterion(Entity, Attribute, TableAlias, Min, Max);
        }

        /// <summary>
        /// Compares the column's "MMDD" text with the bounds' month and day.
        /// </summary>
        private class DayOfYearCriterion : ICriteria
        {
            private readonly Enum m_Entity;
            private readonly Enum m_Attribute;
            private readonly string m_Alias;
            private readonly DateTime? m_Min;
            private readonly DateTime? m_Max;

            public DayOfYearCriterion(Enum entity, Enum attribute, string alias, DateTime? min, DateTime? max)
            {
                m_Entity = entity;
                m_Attribute = attribute;
                m_Alias = alias;
                m_Min = min;
                m_Max = max;
            }

            public bool IsEmpty => !m_Min.HasValue && !m_Max.HasValue;

            public string ToString(IDataAccess dataAccessBase)
            {
                var queryBuilder = dataAccessBase.Storage.CreateQueryBuilder();
                string column;
                if (m_Entity != null)
                {
                    var mapping = dataAccessBase.Storage.GetAttributesMapping(m_Entity);
                    column = $"{(string.IsNullOrEmpty(m_Alias) ? dataAccessBase.Storage.TableName(m_Entity) : m_Alias)}.{mapping.Get(m_Attribute)}";
                }
                else if (dataAccessBase is DataAccessReadOnly daReadOnly)
                    column = daReadOnly.Column(m_Attribute);
                else
                    column = ((DataAccessBase)dataAccessBase).ColumnName(m_Attribute);

                string day = $"to_char({column}, 'MMDD')";
                string min = m_Min.HasValue ? queryBuilder.FormatParam(m_Min.Value.ToString("MMdd")) : null;
                string max = m_Max.HasValue ? queryBuilder.FormatParam(m_Max.Value.ToString("MMdd")) : null;

                if (min != null && max != null)
                {
                    string join = m_Min.Value.ToString("MMdd").CompareTo(m_Max.Value.ToString("MMdd")) <= 0 ? "AND" : "OR";
                    return $"({day} >= {min} {join} {day} <= {max})";
                }
                if (min != null)
                    return $"{day} >= {min}";
                return $"{day} <= {max}";
            }
        }
    }
}
