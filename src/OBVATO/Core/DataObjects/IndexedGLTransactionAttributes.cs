/*
 * Columns of a ledger entry's search index row, matching its number, reference, description, date
 * and type.
 */
namespace OBVATO.Core.DataObjects
{
    public enum IndexedGLTransactionAttributes
    {
        Number,
        Reference,
        Description,
        TransDate,
        TransType
    }
}
