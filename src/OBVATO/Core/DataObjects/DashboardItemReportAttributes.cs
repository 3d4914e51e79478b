/*
 * Attribute keys of a dashboard item report row, valued 0 to 2.
 */
namespace OBVATO.Core.DataObjects
{
	public enum DashboardItemReportAttributes
	{
		Name,
		IsMatter,
		ObjectClassIds
	}
}
