using OBVATO.Core.DataObjects;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// The indexed activity's columns that a report filters the invoiced-activity totals on.
    /// </summary>
    public static class IndexedActivityJoin
    {
        public static readonly ReportJoinColumn MatterId = new ReportJoinColumn(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId);

        /// <summary>The activity's date: its start, as the reports' date ranges take it.</summary>
        public static readonly ReportJoinColumn ActivityDate = new ReportJoinColumn(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime);
    }
}
