/*
 * Builds an equality criterion on one column of an entity from an optional value-type value, and
 * adds no condition while no value is set. Assigning Value also notifies HasInput, and
 * CopyAttributes takes the value only from a filter of the same closed type.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Filter on one value of a column: when a value is set, the column must equal it.
    /// </summary>
    public class SingleFilter<T> : BaseFilter, IFilter where T : struct
    {
        /// <summary>
        /// T is constrained to struct so that T? can stand for "no value chosen".
        /// </summary>
        private T? m_Value;
        private readonly string m_Key;
        private readonly Enum m_Entity;
        private readonly Enum m_Attribute;

        public SingleFilter(string name, string key, Enum entity, Enum attribute)
            : base(name)
        {
            m_Key = key;
            m_Entity = entity;
            m_Attribute = attribute;
        }

        public T? Value
        {
            get { return m_Value; }
            set
            {
                if (SetProperty(ref m_Value, value))
                    NotifyPropertyChanged(nameof(HasInput));
            }
        }

        public string Key => m_Key;
        public string GroupKey { get; set; }
        public string GroupName { get; set; }
        public string FilterType => "SingleFilter";
        public bool HasInput => Value.HasValue;
        public bool HasMatches => true;
        public bool CanExclude { get; set; }
        public Enum Entity => m_Entity;
        public Enum Attribute => m_Attribute;
        public Enum AsAlias { get; set; }
        public string TableAlias { get; set; }

        public ICriteria ToCriteria()
        {
            // A SingleFilter<int> with Value 5 yields Attribute = 5, and with Value null the
            // method returns null.
            if (!HasInput)
                return null;
            return new Criterion(Entity, Attribute, Value.Value, Criterion.Operators.Equal, TableAlias);
        }

        public void SetHasMatches(List<JCAttributeCollection> results)
        {
            NotifyPropertyChanged(nameof(HasMatches));
        }

        public void SetHasMatches(bool hasMatch)
        {
            NotifyPropertyChanged(nameof(HasMatches));
        }

        public void CopyAttributes(IFilter filter)
        {
            // A filter of another T or of another kind leaves Value as it is but still passes on
            // its IsOpen.
            if (filter is SingleFilter<T> single)
                Value = single.Value;
            IsOpen = filter.IsOpen;
        }
    }
}
