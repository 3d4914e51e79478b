/*
 * Attribute keys linking an actor to a country of citizenship, valued 0 and 1.
 */
namespace OBVATO.Core.DataObjects
{
	public enum CitizenshipAttributes
	{
		CountryId,
		ActorId
	}
}
