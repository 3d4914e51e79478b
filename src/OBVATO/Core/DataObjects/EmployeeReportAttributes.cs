/*
 * Attribute keys of an employee report row; numbering runs on across the blank lines, so
 * ActorLawyerId is 4.
 */
namespace OBVATO.Core.DataObjects;

public enum EmployeeReportAttributes
{
	ActorType,
	ActorGender,
	ActorStart,
	ActorEnd,

	ActorLawyerId,
	InfoBureauId,
	InfoBureauIdentifiant,
	ActorName,
	EmployeeStart,
	EmployeeEnd,
	Color,

	ActorId,
	ActorSystemRolesIds,
	ActorIsRestricted,

	Identifiant,
	UserLoginRolesIds
}
