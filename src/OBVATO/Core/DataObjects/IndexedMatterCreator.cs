using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the matters: read by id (the id of the matter), or
    /// around attributes already read.
    /// </summary>
    public class IndexedMatterCreator : Singleton<IndexedMatterCreator>, IBusinessObjectCreator<IndexedObject<Matter>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedMatter Create(int id, Context context)
        {
            IndexedMatter result = new IndexedMatter(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedMatter Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedMatter(attributes, context);
        }

        IndexedObject<Matter> IBusinessObjectCreator<IndexedObject<Matter>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<Matter> IBusinessObjectCreator<IndexedObject<Matter>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
