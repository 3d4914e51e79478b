/*
 * Attribute keys linking an actor as a contact of another actor, with a role.
 */
namespace OBVATO.Core.DataObjects
{
	public enum ContactAttributes
	{
		ActorId,
		ContactOfId,
		RoleId
	}
}
