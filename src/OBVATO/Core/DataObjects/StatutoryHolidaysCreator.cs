/*
 * Builds StatutoryHolidays calendars for StatutoryHolidays.Get and other users of the singleton:
 * by id, loaded from storage, or from attributes the caller already holds.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class StatutoryHolidaysCreator : Singleton<StatutoryHolidaysCreator>, IBusinessObjectCreator<StatutoryHolidays>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public StatutoryHolidays Create(int id, Context context)
        {
            StatutoryHolidays item = new StatutoryHolidays(id, context);
            // Any status but Success, NotFound included, gives null.
            return item.Load() == Status.Success ? item : null;
        }

        /// <summary>
        /// No Load here: the object takes the given attributes as they are.
        /// </summary>
        public StatutoryHolidays Create(JCAttributeCollection attributes, Context context)
        {
            return new StatutoryHolidays(attributes, context);
        }
    }
}
