/*
 * Attribute keys of a corporation's agent, with jurisdiction, responsible and function.
 */
namespace OBVATO.Core.DataObjects;

public enum CorpoAgentAttributes
{
	CorporationId,
	ActorId,
	JurisdictionId,
	ResponsibleId,
	FunctionId,
}
