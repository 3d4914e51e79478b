using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The payables at the ledger start, one row a supplier matter.
    /// </summary>
    public class SupplierOpeningCollectionModel : SubLedgerOpeningCollectionModel
    {
        public SupplierOpeningCollectionModel(SubLedgerTransactionCollection details, DateTime openingDate) : base(details, openingDate)
        {
        }

        public override string Name => ModelStrings.Suppliers;
    }
}
