/*
 * Attribute keys of a report row on a corporation's agent, ids paired with names.
 */
namespace OBVATO.Core.DataObjects;

public enum CorpoAgentReportAttributes
{
	CorpoId,
	ActorId,
	ActorName,
	ResponsibleId,
	ResponsibleName,
	FunctionId,
	FunctionName,
	StartDate,
	EndDate,
	JurisdictionId,
	JurisdictionName
}
