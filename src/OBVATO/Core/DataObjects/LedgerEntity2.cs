/*
 * Declares one ledger entity, GLPosting, whose value is 0.
 */
namespace OBVATO.Core.DataObjects
{
	public enum LedgerEntity2 : int
	{
		GLPosting
	}
}
