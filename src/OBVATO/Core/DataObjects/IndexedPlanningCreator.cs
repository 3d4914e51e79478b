using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the plannings: read by id (the id of the planning), or
    /// around attributes already read.
    /// </summary>
    public class IndexedPlanningCreator : Singleton<IndexedPlanningCreator>, IBusinessObjectCreator<IndexedObject<Planning>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedPlanning Create(int id, Context context)
        {
            IndexedPlanning result = new IndexedPlanning(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedPlanning Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedPlanning(attributes, context);
        }

        IndexedObject<Planning> IBusinessObjectCreator<IndexedObject<Planning>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<Planning> IBusinessObjectCreator<IndexedObject<Planning>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
