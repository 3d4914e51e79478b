using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the share transactions: read by id (the id of the share transaction), or
    /// around attributes already read.
    /// </summary>
    public class IndexedShareTransactionCreator : Singleton<IndexedShareTransactionCreator>, IBusinessObjectCreator<IndexedObject<ShareTransaction>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedShareTransaction Create(int id, Context context)
        {
            IndexedShareTransaction result = new IndexedShareTransaction(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedShareTransaction Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedShareTransaction(attributes, context);
        }

        IndexedObject<ShareTransaction> IBusinessObjectCreator<IndexedObject<ShareTransaction>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<ShareTransaction> IBusinessObjectCreator<IndexedObject<ShareTransaction>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
