/*
 * Three choices (none, continuation or transformation); only None has a localized description.
 */
using OBVATO.Utilities;

namespace OBVATO.SYRANOR;

public enum JCCRACContinuationTransformation
{
	[LocalizableDescription("TxtNone", typeof(SYRANORStrings))]
	None,
	Continuation,
	Transformation
}
