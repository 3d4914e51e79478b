using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a trust withdrawal made for an invoice: one row of its table per object.
    /// </summary>
    internal class DAInvoiceTrustWithdrawal : DataAccessBase
    {
        public DAInvoiceTrustWithdrawal(DbStorage storage)
            : base(LedgerEntity.InvoiceTrustWithdrawal, storage)
        {
        }
    }
}
