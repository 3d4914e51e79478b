/*
 * Columns of the index of deleted documents, including when and by whom.
 */
namespace OBVATO.Core.DataObjects
{
    public enum IndexedJaltetroDocDeletedAttributes
    {
        ObjectClassId,
        ObjectId,
        Name,
        Size,
        DeletedDate,
        FolderId,
        DeletedBy
    }
}
