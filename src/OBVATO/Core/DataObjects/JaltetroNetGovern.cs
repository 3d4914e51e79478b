/*
 * Columns and status codes of the rows that track each document's synchronization, in batches,
 * with an indexer.
 */
namespace OBVATO.Core.DataObjects
{
    public enum JaltetroNetGovernAttributes
    {
        DocId,
        Status,
        Batch,
        IndexerId,
    }

    /// <summary>
    /// The codes are explicit numbers, with no 3 and Error at 99, so they must stay as they are.
    /// </summary>
    public enum JaltetroNetGovernDocStatus
    {
         SynchNeeded = 0,
         Reserved = 1,
         BatchPending = 2,
         Synched = 4,
         Empty = 5,
         NotFound = 6,
         Ignore = 7,
         Error = 99,
    }
}
