/*
 * Attribute keys of an invitation sent to an actor on a matter.
 */
namespace OBVATO.Core.DataObjects;

public enum EntityInviteAttributes
{
	MatterId,
	ActorId,
	EntityTemplateId,
	EntityKey,
	InvitationStatus,
	Email,
	SendEmailJobId,
	ActionKey,
}
