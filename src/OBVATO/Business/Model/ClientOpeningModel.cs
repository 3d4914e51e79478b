using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The receivables at the ledger start: for each client matter, what the client owed then, kept
    /// as a FakeInvoice transaction of the matter (an invoice of before the ledger, without
    /// general ledger entry) that later payments are applied to.
    /// </summary>
    public class ClientOpeningModel : SubLedgerOpeningModel<ClientOpeningCollectionModel>
    {
        public ClientOpeningModel(Context context) : base(context)
        {
        }

        protected override SubLedgerTransactionCollection LoadTransactions()
        {
            return LoadOpeningTransactions(
                new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, SubLedgerTransactionType.FakeInvoice, Criterion.Operators.Equal),
                SubLedgerTransactionType.FakeInvoice,
                matter => matter.MatterTypeSystemId != MatterTypeSystemIds.Supplier,
                matter => BTIntervenor.GetClient(matter),
                () => new ClientTransaction(Context));
        }

        protected override ClientOpeningCollectionModel CreateCollection(SubLedgerTransactionCollection transactions)
        {
            return new ClientOpeningCollectionModel(transactions, OpeningDate);
        }
    }
}
