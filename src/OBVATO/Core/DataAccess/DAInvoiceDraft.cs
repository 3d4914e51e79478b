using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an invoice draft: one row of its table per object.
    /// </summary>
    internal class DAInvoiceDraft : DataAccessBase
    {
        public DAInvoiceDraft(DbStorage storage)
            : base(LedgerEntity.InvoiceDraft, storage)
        {
        }
    }
}
