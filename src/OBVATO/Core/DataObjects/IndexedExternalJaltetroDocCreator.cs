using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the files received from outside: read by id (the id of the file), or
    /// around attributes already read.
    /// </summary>
    public class IndexedExternalJaltetroDocCreator : Singleton<IndexedExternalJaltetroDocCreator>, IBusinessObjectCreator<IndexedObject<ExternalJaltetroDoc>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedExternalJaltetroDoc Create(int id, Context context)
        {
            IndexedExternalJaltetroDoc result = new IndexedExternalJaltetroDoc(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedExternalJaltetroDoc Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedExternalJaltetroDoc(attributes, context);
        }

        IndexedObject<ExternalJaltetroDoc> IBusinessObjectCreator<IndexedObject<ExternalJaltetroDoc>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<ExternalJaltetroDoc> IBusinessObjectCreator<IndexedObject<ExternalJaltetroDoc>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
