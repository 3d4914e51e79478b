using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the general ledger transactions: read by id (the id of the general ledger transaction), or
    /// around attributes already read.
    /// </summary>
    public class IndexedGLTransactionCreator : Singleton<IndexedGLTransactionCreator>, IBusinessObjectCreator<IndexedObject<GLTransaction>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedGLTransaction Create(int id, Context context)
        {
            IndexedGLTransaction result = new IndexedGLTransaction(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedGLTransaction Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedGLTransaction(attributes, context);
        }

        IndexedObject<GLTransaction> IBusinessObjectCreator<IndexedObject<GLTransaction>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<GLTransaction> IBusinessObjectCreator<IndexedObject<GLTransaction>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
