using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The payables at the ledger start: for each supplier matter, what was owed to the supplier
    /// then, kept as a supplier purchase dated before the ledger start, without general ledger
    /// entry, that later payments are applied to.
    /// </summary>
    public class SupplierOpeningModel : SubLedgerOpeningModel<SupplierOpeningCollectionModel>
    {
        public SupplierOpeningModel(Context context) : base(context)
        {
        }

        protected override SubLedgerTransactionCollection LoadTransactions()
        {
            var savedRows = new Criteria();
            savedRows.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, SubLedgerTransactionType.SupplierPurchase, Criterion.Operators.Equal));
            savedRows.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, OpeningDate, Criterion.Operators.LessThan));
            return LoadOpeningTransactions(savedRows,
                SubLedgerTransactionType.SupplierPurchase,
                matter => matter.MatterTypeSystemId == MatterTypeSystemIds.Supplier,
                matter => BTIntervenor.GetSupplier(matter),
                () => new SupplierTransaction(Context));
        }

        protected override SupplierOpeningCollectionModel CreateCollection(SubLedgerTransactionCollection transactions)
        {
            return new SupplierOpeningCollectionModel(transactions, OpeningDate);
        }
    }
}
