using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the content items: read by id (the id of the indexed
    /// object), or around attributes already read.
    /// </summary>
    public class IndexedContentCreator : Singleton<IndexedContentCreator>, IBusinessObjectCreator<IndexedObject<ContentBase>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedContent Create(int id, Context context)
        {
            IndexedContent result = new IndexedContent(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedContent Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedContent(attributes, context);
        }

        IndexedObject<ContentBase> IBusinessObjectCreator<IndexedObject<ContentBase>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<ContentBase> IBusinessObjectCreator<IndexedObject<ContentBase>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
