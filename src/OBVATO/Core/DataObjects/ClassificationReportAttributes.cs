/*
 * Attribute keys of a classification report row, numbered 0 to 7 in order.
 */
namespace OBVATO.Core.DataObjects;

public enum ClassificationReportAttributes
{
	Name,
	SystemId,
	IsSystem,
	BasedOnSystemId,
	IsActive,
	Color,
	GroupId,
	IsSelectable
}
