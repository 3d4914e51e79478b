using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the share categories: read by id (the id of the share category), or
    /// around attributes already read.
    /// </summary>
    public class IndexedShareCategoryCreator : Singleton<IndexedShareCategoryCreator>, IBusinessObjectCreator<IndexedObject<ShareCategory>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedShareCategory Create(int id, Context context)
        {
            IndexedShareCategory result = new IndexedShareCategory(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedShareCategory Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedShareCategory(attributes, context);
        }

        IndexedObject<ShareCategory> IBusinessObjectCreator<IndexedObject<ShareCategory>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<ShareCategory> IBusinessObjectCreator<IndexedObject<ShareCategory>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
