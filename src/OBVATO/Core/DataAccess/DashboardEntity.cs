namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The entities of the dashboard schema (business\dashboard, DADashboardSchema_*): it registers
    /// no table of its own; its scripts add the system tiles to the dashboard items of the business
    /// schema (BusinessEntity.DashboardItem).
    /// </summary>
    public enum DashboardEntity
    {
    }
}
