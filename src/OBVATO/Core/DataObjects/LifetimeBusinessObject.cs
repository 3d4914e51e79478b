using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A business object with a period of validity (LifetimeAttributes Start and End, each open
    /// when null).
    /// </summary>
    public abstract class LifetimeBusinessObject : BusinessObject, ILifetimeObject
    {
        protected LifetimeBusinessObject(Context context = null) : base(context)
        {
        }

        protected LifetimeBusinessObject(int internalId, Context context = null) : base(internalId, context)
        {
        }

        protected LifetimeBusinessObject(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// True when the day of dateTime lies in the period, its first and last days included.
        /// </summary>
        public bool IsAlive(DateTime dateTime)
        {
            DateTime day = dateTime.Date;
            return (!Start.HasValue || Start.Value.Date <= day) && (!End.HasValue || End.Value.Date >= day);
        }

        /// <summary>
        /// True when the period overlaps the range (each bound included, an open bound unlimited).
        /// </summary>
        public bool IsAlive(DateRange range)
        {
            if (range == null)
                return true;
            return (!Start.HasValue || !range.End.HasValue || Start.Value.Date <= range.End.Value.Date)
                && (!End.HasValue || !range.Start.HasValue || End.Value.Date >= range.Start.Value.Date);
        }

        public virtual DateTime? Start
        {
            get { return Attributes[LifetimeAttributes.Start] as DateTime?; }
            set { SetNullableAttribute(LifetimeAttributes.Start, value, nameof(Start)); }
        }

        public virtual DateTime? End
        {
            get { return Attributes[LifetimeAttributes.End] as DateTime?; }
            set { SetNullableAttribute(LifetimeAttributes.End, value, nameof(End)); }
        }

        /// <summary>
        /// The period as a date range.
        /// </summary>
        public DateRange Lifetime
        {
            get { return new DateRange(Start, End); }
        }

        /// <summary>
        /// True once the period has ended (End before today).
        /// </summary>
        public bool IsExpired
        {
            get { return End.HasValue && End.Value.Date < DateTime.Today; }
        }
    }
}
