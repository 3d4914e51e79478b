using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A calendar of days without business (statutory holidays, non-juridical days...): its
    /// holidays, and unless IncludeWeekends is false, the weekends.
    /// </summary>
    public class StatutoryHolidays : BusinessObject
    {
        private LazyBusinessObjectCollection<StatutoryHolidaysItemCollection> m_Items;
        private LocalizableString m_Name;

        public StatutoryHolidays(Context context = null) : base(context)
        {
        }

        public StatutoryHolidays(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public StatutoryHolidays(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Items = CreateLazyDependency(Singleton<StatutoryHolidaysItemCollectionCreator>.Instance, StatutoryHolidaysItemAttributes.StatutoryHolidaysId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAStatutoryHolidays(Context.Storage);
        }

        public override string ToString()
        {
            return Name?.Value ?? string.Empty;
        }

        /// <summary>
        /// The calendar of that id (null when it cannot be read).
        /// </summary>
        public static StatutoryHolidays Get(int id, Context context)
        {
            return Singleton<StatutoryHolidaysCreator>.Instance.Create(id, context);
        }

        /// <summary>
        /// True when the day is not a business day: one of the holidays of its year, or, when the
        /// weekends count, a Sunday or (unless ignoreSaturday) a Saturday.
        /// </summary>
        public bool IsHoliday(DateTime date, bool ignoreSaturday = false)
        {
            DateTime day = date.Date;
            if (IncludeWeekends)
            {
                if (day.DayOfWeek == DayOfWeek.Sunday || (day.DayOfWeek == DayOfWeek.Saturday && !ignoreSaturday))
                    return true;
            }
            return Items.Any(x => x.Holiday != null && x.Holiday.GetDate(day.Year) == day);
        }

        /// <summary>
        /// The name, a string of the statutory_holidays_name list.
        /// </summary>
        public LocalizableString Name
        {
            get
            {
                if (m_Name == null && Attributes[StatutoryHolidaysAttributes.Name] != null)
                    m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("statutory_holidays_name", Convert.ToInt32(Attributes[StatutoryHolidaysAttributes.Name]), Context);
                return m_Name;
            }
            set { SetAttribute(StatutoryHolidaysAttributes.Name, value, ref m_Name); }
        }

        public int SystemId
        {
            get { return Convert.ToInt32(Attributes[StatutoryHolidaysAttributes.SystemId]); }
            set { SetAttribute(StatutoryHolidaysAttributes.SystemId, value); }
        }

        public Version Version
        {
            get
            {
                Version version;
                return Version.TryParse(Attributes[StatutoryHolidaysAttributes.Version] as string, out version) ? version : null;
            }
            set { SetAttribute(StatutoryHolidaysAttributes.Version, value?.ToString()); }
        }

        /// <summary>
        /// Weekends are days without business too (true when the calendar does not say).
        /// </summary>
        public bool IncludeWeekends
        {
            get { return Attributes[StatutoryHolidaysAttributes.IncludeWeekends] == null || Convert.ToBoolean(Attributes[StatutoryHolidaysAttributes.IncludeWeekends]); }
            set { SetAttribute(StatutoryHolidaysAttributes.IncludeWeekends, value); }
        }

        public StatutoryHolidaysItemCollection Items
        {
            get { return m_Items.Value; }
        }
    }
}
