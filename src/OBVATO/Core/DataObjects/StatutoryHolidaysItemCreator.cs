/*
 * Makes holiday items for lazy references and collections. By id, it reads the item from storage
 * and returns null on any load status but success. From attributes, it only wraps values already
 * read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class StatutoryHolidaysItemCreator : Singleton<StatutoryHolidaysItemCreator>, IBusinessObjectCreator<StatutoryHolidaysItem>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public StatutoryHolidaysItem Create(int id, Context context)
        {
            StatutoryHolidaysItem item = new StatutoryHolidaysItem(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public StatutoryHolidaysItem Create(JCAttributeCollection attributes, Context context)
        {
            return new StatutoryHolidaysItem(attributes, context);
        }
    }
}
