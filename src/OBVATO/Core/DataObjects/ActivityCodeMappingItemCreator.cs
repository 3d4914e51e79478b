/*
 * Builds activity code mapping items in two ways. By id, the item is read and returned only if
 * loading succeeds. From attributes already in hand, it is built with no read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ActivityCodeMappingItemCreator : Singleton<ActivityCodeMappingItemCreator>, IBusinessObjectCreator<ActivityCodeMappingItem>
    {
        /// <summary>
        /// The mapping item read by id; null when it cannot be read.
        /// </summary>
        public ActivityCodeMappingItem Create(int id, Context context)
        {
            ActivityCodeMappingItem item = new ActivityCodeMappingItem(id, context);
            // Any status other than Success gives null, so callers must check the result before
            // use.
            return item.Load() == Status.Success ? item : null;
        }

        public ActivityCodeMappingItem Create(JCAttributeCollection attributes, Context context)
        {
            // Unlike the id overload, this calls no Load.
            return new ActivityCodeMappingItem(attributes, context);
        }
    }
}
