/*
 * Attribute keys of a dashboard item, including its layout position and size.
 */
namespace OBVATO.Core.DataObjects
{
	public enum DashboardItemAttributes
	{
		SystemId,
		ItemParams,
		IsMatter,
		Name,
		ObjectClassIds,
		IsImposed,
		Left,
		Top,
		Width,
		Height,
		Description
	}
}
