/*
 * Adds trust-report fields to a posting row by following its journal entry to the sub-ledger
 * transaction that entry records. Every added field stays null when the posting has no entry, the
 * entry points at nothing or at another class, or the transaction cannot be loaded.
 */
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Reporting
{
    /// <summary>
    /// A posting of a trust account with what the trust reports add: the matter, the cheque
    /// and the client of the trust transaction the entry records.
    /// </summary>
    public class RpPostingAndTrustTransRow : RpPostingAndTransRow
    {
        public RpPostingAndTrustTransRow(GLPosting posting)
            : base(posting)
        {
            GLTransaction entry = posting != null && posting.TransactionId != 0 ? posting.TransactionRef : null;
            if (entry == null || entry.RefObjectId == 0)
                return;

            // Only these four transaction classes are followed; an entry that refers to any other
            // kind of object keeps the plain posting data.
            int[] transactionClassIds = new[] { typeof(SubLedgerTransaction), typeof(TrustTransaction), typeof(ClientTransaction), typeof(SupplierTransaction) }
                .Select(x => ClassIds.Get(x)).ToArray();
            if (!transactionClassIds.Contains(entry.RefObjectClassId))
                return;

            // The transaction is loaded by the entry's object id, in the posting's context.
            SubLedgerTransaction transaction = Singleton<SubLedgerTransactionCreator>.Instance.Create(entry.RefObjectId, posting.Context);
            if (transaction == null)
                return;

            SubLedgerTransactionNumber = transaction.Number;
            CheckNumber = transaction.Check?.Number;
            TransToName = transaction.Check?.EmittedToName;
            // A MatterId of 0 means no matter, so number and description stay null; likewise
            // ActorName stays null when ActorId has no value.
            Matter matter = transaction.MatterId != 0 ? transaction.MatterRef : null;
            MatterNumber = matter?.Number;
            MatterDescription = matter?.Description;
            ActorName = transaction.ActorId.HasValue ? transaction.ActorRef?.DisplayName : null;
        }

        public string SubLedgerTransactionNumber { get; set; }
        public string CheckNumber { get; set; }

        /// <summary>
        /// The payee of the cheque.
        /// </summary>
        public string TransToName { get; set; }
        public string MatterNumber { get; set; }
        public string MatterDescription { get; set; }
        public string ActorName { get; set; }
    }
}
