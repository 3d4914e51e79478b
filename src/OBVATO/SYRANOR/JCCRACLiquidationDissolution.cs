/*
 * Three choices (none, liquidation or dissolution); only None has a localized description.
 */
using OBVATO.Utilities;

namespace OBVATO.SYRANOR;

public enum JCCRACLiquidationDissolution
{
	[LocalizableDescription("TxtNone", typeof(SYRANORStrings))]
	None,
	Liquidation,
	Dissolution
}
