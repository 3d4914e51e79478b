/*
 * Names tax attributes: name id, number, paid and received GL accounts, and system id.
 */
namespace OBVATO.Core.DataObjects
{
	public enum TaxAttributes
	{
		NameId,
		Number,
		PaidGLAccountId,
		ReceivedGLAccountId,
		SystemId,
	}
}
