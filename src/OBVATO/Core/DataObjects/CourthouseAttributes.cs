/*
 * Attribute keys placing a courthouse actor in a district and a jurisdiction.
 */
namespace OBVATO.Core.DataObjects
{
	public enum CourthouseAttributes
	{
		DistrictId,
		JurisdictionId,
		ActorId
	}
}
