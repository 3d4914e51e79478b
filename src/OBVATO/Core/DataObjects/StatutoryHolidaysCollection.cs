/*
 * Loads calendars of statutory holidays through DAStatutoryHolidays, each built by
 * StatutoryHolidaysCreator. They can be loaded on their own or tied to a parent object through the
 * given parent id attribute. The holidays in a calendar form a separate list,
 * StatutoryHolidaysItemCollection, which takes a calendar as its parent.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class StatutoryHolidaysCollection : BusinessObjectCollection<StatutoryHolidays>
    {
        public StatutoryHolidaysCollection(Context context = null) : base(context)
        {
        }

        public StatutoryHolidaysCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<StatutoryHolidays> InstanceCreator
        {
            get { return Singleton<StatutoryHolidaysCreator>.Instance; }
        }

        /// <summary>
        /// A calendar read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(StatutoryHolidays instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAStatutoryHolidays(Context.Storage);
        }
    }
}
