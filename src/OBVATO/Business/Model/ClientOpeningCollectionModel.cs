using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The receivables at the ledger start, one row a client matter.
    /// </summary>
    public class ClientOpeningCollectionModel : SubLedgerOpeningCollectionModel
    {
        public ClientOpeningCollectionModel(SubLedgerTransactionCollection details, DateTime openingDate) : base(details, openingDate)
        {
        }

        public override string Name => ModelStrings.Clients;
    }
}
