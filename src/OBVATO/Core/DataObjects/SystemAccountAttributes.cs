/*
 * Names system account attributes: a system id, an account id and an info bureau id.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum SystemAccountAttributes
	{
		SystemId,
		AccountId,
		InfoBureauId,
	}
}
