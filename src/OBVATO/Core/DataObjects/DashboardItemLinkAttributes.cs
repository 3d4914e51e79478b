/*
 * Attribute keys of a user's link to a dashboard item, with its own layout.
 */
namespace OBVATO.Core.DataObjects;

public enum DashboardItemLinkAttributes
{
	UserId,
	ItemId,
	ItemLinkParams,
	Name,
	IsMatter,
	Top,
	Left,
	Width,
	Height,
}
