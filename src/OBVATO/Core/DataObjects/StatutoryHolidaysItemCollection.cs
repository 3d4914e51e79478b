/*
 * Loads the holidays of calendars through DAStatutoryHolidaysItem, each item built by
 * StatutoryHolidaysItemCreator; when built under a calendar, it hands that calendar to each item
 * it loads.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class StatutoryHolidaysItemCollection : BusinessObjectCollection<StatutoryHolidaysItem>
    {
        public StatutoryHolidaysItemCollection(Context context = null) : base(context)
        {
        }

        public StatutoryHolidaysItemCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<StatutoryHolidaysItem> InstanceCreator
        {
            get { return Singleton<StatutoryHolidaysItemCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its calendar refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(StatutoryHolidaysItem instance)
        {
            // A parent of any other type leaves the reference to be read lazily from the item's
            // id, and the cast is reached only after the type test.
            if (Parent is StatutoryHolidays)
                instance.StatutoryHolidays = (StatutoryHolidays)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAStatutoryHolidaysItem(Context.Storage);
        }
    }
}
