using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The repetition of an activity or a transaction: from StartingDate until EndingDate, at
    /// the rhythm of its definition (daily, weekly, monthly, annual; kept as JSON in Data).
    /// </summary>
    public class Periodicity : BusinessObject
    {
        /// <summary>
        /// The entity of the periodicity table.
        /// </summary>
        public static readonly Enum Entity = EventEntity.Periodicity;

        private PeriodicityDefinition m_Definition;

        public Periodicity(Context context = null) : base(context)
        {
        }

        public Periodicity(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Periodicity(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAPeriodicity(Context.Storage);
        }

        public override Status DoSave()
        {
            UpdateJsonAttribute(PeriodicityAttributes.Data, m_Definition, nameof(Definition));
            return base.DoSave();
        }

        /// <summary>
        /// The next time after the given one, by the definition.
        /// </summary>
        public DateTime ComputeNextTime(DateTime initialDateTime)
        {
            return Definition != null ? Definition.ComputeNextTime(initialDateTime, Context) : initialDateTime;
        }

        public DateTime StartingDate
        {
            get { return Convert.ToDateTime(Attributes[PeriodicityAttributes.StartingDate]); }
            set { SetAttribute(PeriodicityAttributes.StartingDate, value); }
        }

        public DateTime? EndingDate
        {
            get { return Attributes[PeriodicityAttributes.EndingDate] as DateTime?; }
            set { SetNullableAttribute(PeriodicityAttributes.EndingDate, value); }
        }

        /// <summary>
        /// The number of occurrences (null: until EndingDate).
        /// </summary>
        public int? NumberOfOccurences
        {
            get { return Attributes[PeriodicityAttributes.NumOccurrence] == null ? (int?)null : Convert.ToInt32(Attributes[PeriodicityAttributes.NumOccurrence]); }
            set { SetNullableAttribute(PeriodicityAttributes.NumOccurrence, value); }
        }

        public PeriodicityDefinition Definition
        {
            get { return GetJsonAttribute(PeriodicityAttributes.Data, ref m_Definition); }
            set { SetJsonAttribute(PeriodicityAttributes.Data, value, ref m_Definition); }
        }
    }
}
