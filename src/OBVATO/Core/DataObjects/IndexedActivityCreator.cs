using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the activitys: read by id (the id of the activity), or
    /// around attributes already read.
    /// </summary>
    public class IndexedActivityCreator : Singleton<IndexedActivityCreator>, IBusinessObjectCreator<IndexedObject<Activity>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedActivity Create(int id, Context context)
        {
            IndexedActivity result = new IndexedActivity(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedActivity Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedActivity(attributes, context);
        }

        IndexedObject<Activity> IBusinessObjectCreator<IndexedObject<Activity>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<Activity> IBusinessObjectCreator<IndexedObject<Activity>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
