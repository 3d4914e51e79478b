/*
 * Links one holiday to one calendar of statutory holidays and reads both ends lazily, through
 * StatutoryHolidaysCreator and HolidayCreator. Unlike the other links, it exposes no id
 * properties. Callers therefore set the ends through the object properties, which go through
 * SetObjectProperty.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A holiday of a calendar of statutory holidays.
    /// </summary>
    public class StatutoryHolidaysItem : BusinessObject
    {
        private LazyBusinessObject<StatutoryHolidays> m_StatutoryHolidays;
        private LazyBusinessObject<Holiday> m_Holiday;

        public StatutoryHolidaysItem(Context context = null) : base(context)
        {
        }

        public StatutoryHolidaysItem(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public StatutoryHolidaysItem(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Neither end is read when the item is built; each is read on first access from its id
            // attribute, unless the calendar's collection has already set it.
            m_StatutoryHolidays = new LazyBusinessObject<StatutoryHolidays>(Singleton<StatutoryHolidaysCreator>.Instance, this, StatutoryHolidaysItemAttributes.StatutoryHolidaysId, false, Context);
            m_Holiday = new LazyBusinessObject<Holiday>(Singleton<HolidayCreator>.Instance, this, StatutoryHolidaysItemAttributes.HolidayId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAStatutoryHolidaysItem(Context.Storage);
        }

        public StatutoryHolidays StatutoryHolidays
        {
            get { return m_StatutoryHolidays.Value; }
            set { SetObjectProperty(nameof(StatutoryHolidays), m_StatutoryHolidays, value); }
        }

        public Holiday Holiday
        {
            get { return m_Holiday.Value; }
            set { SetObjectProperty(nameof(Holiday), m_Holiday, value); }
        }
    }
}
