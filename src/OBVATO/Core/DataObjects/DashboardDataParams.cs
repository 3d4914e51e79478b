using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The data settings of a dashboard tile. The older settings (activity definitions, matter type,
    /// classifications, responsible lawyer) are turned into FilterParams selections by the schema
    /// steps; AllowedDataParams names the settings that a tile exposes.
    /// </summary>
    public class DashboardDataParams
    {
        public string[] AllowedDataParams { get; set; }

        public FilterParams FilterParams { get; set; }

        /// <summary>
        /// The report the tile opens.
        /// </summary>
        public b<int> ReportParams { get; set; }

        public int[] ActivityDefIds { get; set; }

        public int ActivityDefTypeId { get; set; }

        public int MatterTypeId { get; set; }

        public int[] MatterClassificationItemIds { get; set; }

        public int MatterClassificationDefId { get; set; }

        public int ERDActorId { get; set; }
    }
}
