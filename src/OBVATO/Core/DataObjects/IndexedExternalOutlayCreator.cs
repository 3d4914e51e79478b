using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the outside outlays: read by id (the id of the outlay), or
    /// around attributes already read.
    /// </summary>
    public class IndexedExternalOutlayCreator : Singleton<IndexedExternalOutlayCreator>, IBusinessObjectCreator<IndexedObject<ExternalOutlay>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedExternalOutlay Create(int id, Context context)
        {
            IndexedExternalOutlay result = new IndexedExternalOutlay(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedExternalOutlay Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedExternalOutlay(attributes, context);
        }

        IndexedObject<ExternalOutlay> IBusinessObjectCreator<IndexedObject<ExternalOutlay>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<ExternalOutlay> IBusinessObjectCreator<IndexedObject<ExternalOutlay>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
