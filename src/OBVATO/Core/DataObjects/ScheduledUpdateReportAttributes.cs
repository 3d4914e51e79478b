/*
 * Numbers the per-batch scheduled update report columns: the keys, then the scheduled, done and
 * failed counts.
 */
namespace OBVATO.Core.DataObjects
{
    public enum ScheduledUpdateReportAttributes
    {
        BatchKey = 0,
        DestAppEnvKey = 1,
        DependencyBatchKey = 2,
        NumScheduled = 3,
        NumDone = 4,
        NumFailed = 5
    }
}
