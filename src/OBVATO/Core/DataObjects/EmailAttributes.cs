/*
 * Attribute keys of an actor's email address, with its type and confidentiality flag.
 */
namespace OBVATO.Core.DataObjects
{
	public enum EmailAttributes
	{
		ActorId,
		AddressId,
		Address,
		TypeId,
		IsConfidential
	}
}
