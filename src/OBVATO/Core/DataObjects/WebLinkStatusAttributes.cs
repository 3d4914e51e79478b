/*
 * Names web link status attributes: the linked object, the URL, the last check and the validity
 * flag.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum WebLinkStatusAttributes
	{
		ObjectClassId,
		ObjectId,
		URL,
		LastCheck,
		IsValid,
	}
}
