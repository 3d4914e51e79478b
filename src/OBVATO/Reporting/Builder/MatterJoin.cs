using OBVATO.Core.DataObjects;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// The matter's columns that a report filters a MatterCollection on.
    /// </summary>
    public static class MatterJoin
    {
        public static readonly ReportJoinColumn Id = new ReportJoinColumn(MatterEntity.Matter, StandardAttributes.Id);

        /// <summary>The day the matter was closed (its lifetime end).</summary>
        public static readonly ReportJoinColumn EndDate = new ReportJoinColumn(MatterEntity.Matter, LifetimeAttributes.End);

        /// <summary>The day the matter was opened (its lifetime start).</summary>
        public static readonly ReportJoinColumn OpenedOn = new ReportJoinColumn(MatterEntity.Matter, LifetimeAttributes.Start);
    }
}
