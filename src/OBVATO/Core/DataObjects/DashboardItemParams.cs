namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The parameters of a dashboard tile or of a user's placement of it, kept as JSON in the row
    /// (item_params, itemlink_params).
    /// </summary>
    public class DashboardItemParams
    {
        /// <summary>
        /// What the tile shows: its filter, its report, its selections.
        /// </summary>
        public DashboardDataParams DataParams { get; set; }
    }
}
