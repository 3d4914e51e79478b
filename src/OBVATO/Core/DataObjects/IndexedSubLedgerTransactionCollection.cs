using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entries of the sub-ledger transactions (client, supplier and trust), searched by the words of their number, reference and description, by their matter number or by their actor name (the data access joins the indexed matter and actor).
    /// </summary>
    public class IndexedSubLedgerTransactionCollection : IndexedObjectCollection<SubLedgerTransaction>
    {
        public IndexedSubLedgerTransactionCollection(Context context = null, string[] searchWords = null)
            : base(context, searchWords)
        {
        }

        protected override IBusinessObjectCreator<IndexedObject<SubLedgerTransaction>> InstanceCreator
        {
            get { return Singleton<IndexedSubLedgerTransactionCreator>.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedSubLedgerTransaction(Context.Storage);
        }
    }
}
