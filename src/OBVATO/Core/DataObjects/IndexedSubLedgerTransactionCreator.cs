using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the sub-ledger transactions: read by id (the id of the sub-ledger transaction), or
    /// around attributes already read.
    /// </summary>
    public class IndexedSubLedgerTransactionCreator : Singleton<IndexedSubLedgerTransactionCreator>, IBusinessObjectCreator<IndexedObject<SubLedgerTransaction>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedSubLedgerTransaction Create(int id, Context context)
        {
            IndexedSubLedgerTransaction result = new IndexedSubLedgerTransaction(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedSubLedgerTransaction Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedSubLedgerTransaction(attributes, context);
        }

        IndexedObject<SubLedgerTransaction> IBusinessObjectCreator<IndexedObject<SubLedgerTransaction>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<SubLedgerTransaction> IBusinessObjectCreator<IndexedObject<SubLedgerTransaction>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
