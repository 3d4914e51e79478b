/*
 * Attribute keys of a report row with a time span and its assigned actor.
 */
namespace OBVATO.Core.DataObjects;

public enum DisponibilityReportAttributes
{
	Private,
	Description,
	Start,
	End,
	AllDay,
	Complete,
	AssigneeActorId,
	AssigneeActorName,
	EmployeeColor,
}
