/*
 * Names sequence definition attributes; only InfoBureauId is optional, and the rest are mandatory.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum SequenceDefAttributes
	{
		// mandatory
		Name,
		InitialValue,
		IncrementValue,
		IsValueEditable,

		// optional
		InfoBureauId
	}
}
