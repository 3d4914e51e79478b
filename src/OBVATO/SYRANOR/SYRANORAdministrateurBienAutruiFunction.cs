/*
 * Functions an administrator can hold, as two-letter codes, each mapped to a localized
 * description.
 */
using OBVATO.Utilities;

namespace OBVATO.SYRANOR;

public enum SYRANORAdministrateurBienAutruiFunction
{
	[LocalizableDescription("FunctionCurateur", typeof(SYRANORStrings))]
	CU,
	[LocalizableDescription("FunctionFiduciaire", typeof(SYRANORStrings))]
	FI,
	[LocalizableDescription("FunctionLiquidateur", typeof(SYRANORStrings))]
	LI,
	[LocalizableDescription("FunctionSequestre", typeof(SYRANORStrings))]
	SQ,
	[LocalizableDescription("FunctionSyndic", typeof(SYRANORStrings))]
	SY,
	[LocalizableDescription("FunctionAutre", typeof(SYRANORStrings))]
	AU
}
