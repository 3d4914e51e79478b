/*
 * Attribute keys of a report row on an actor's corporate title and function.
 */
namespace OBVATO.Core.DataObjects;

public enum CorpoActorReportAttributes
{
	CorpoId,
	ActorId,
	ActorName,
	TitleId,
	TitleName,
	FunctionId,
	FunctionName,
	StartDate,
	EndDate,
}
