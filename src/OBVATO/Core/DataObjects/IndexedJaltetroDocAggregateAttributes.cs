/*
 * Aggregate values computed over indexed documents: their total file size.
 */
namespace OBVATO.Core.DataObjects
{
    public enum IndexedJaltetroDocAggregateAttributes
    {
        TotalFileSize,
    }
}
