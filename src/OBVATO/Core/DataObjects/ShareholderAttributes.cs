/*
 * Names the two attributes of a shareholder: the corporate id and the actor id.
 */
namespace OBVATO.Core.DataObjects
{
	public enum ShareholderAttributes
	{
		CorporateId,
		ActorId
	}
}
