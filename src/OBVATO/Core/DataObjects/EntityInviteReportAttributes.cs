/*
 * Attribute keys of an invitation report row, with the actor's relations and its dates.
 */
namespace OBVATO.Core.DataObjects;

public enum EntityInviteReportAttributes
{
	ActorId,
	ActorName,
	MatterId,
	RelationsIds,
	RelationsClassItemIds,
	RelationsClassDefIds,
	RelationsType,
	EntityTemplateId,
	EntityKey,
	InvitationStatus,
	Email,
	Start,
	End
}
