using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the documents: read by id (the id of the document), or
    /// around attributes already read.
    /// </summary>
    public class IndexedJaltetroDocCreator : Singleton<IndexedJaltetroDocCreator>, IBusinessObjectCreator<IndexedObject<JaltetroDoc>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedJaltetroDoc Create(int id, Context context)
        {
            IndexedJaltetroDoc result = new IndexedJaltetroDoc(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedJaltetroDoc Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedJaltetroDoc(attributes, context);
        }

        IndexedObject<JaltetroDoc> IBusinessObjectCreator<IndexedObject<JaltetroDoc>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<JaltetroDoc> IBusinessObjectCreator<IndexedObject<JaltetroDoc>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
