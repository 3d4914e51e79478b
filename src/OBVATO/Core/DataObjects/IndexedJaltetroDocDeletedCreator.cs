using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the index entries of the deleted documents: read by id (the id of the document), or
    /// around attributes already read.
    /// </summary>
    public class IndexedJaltetroDocDeletedCreator : Singleton<IndexedJaltetroDocDeletedCreator>, IBusinessObjectCreator<IndexedObject<JaltetroDoc>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedJaltetroDocDeleted Create(int id, Context context)
        {
            IndexedJaltetroDocDeleted result = new IndexedJaltetroDocDeleted(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedJaltetroDocDeleted Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedJaltetroDocDeleted(attributes, context);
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
