/*
 * Officer functions with localized descriptions; Undefined reuses the generic FunctionAutre text
 * rather than a not-applicable one.
 */
using OBVATO.Utilities;

namespace OBVATO.SYRANOR;

public enum SYRANORDirigeantFunction
{
	[LocalizableDescription("FunctionPresident", typeof(SYRANORStrings))]
	PR,
	[LocalizableDescription("FunctionSecretaire", typeof(SYRANORStrings))]
	SE,
	[LocalizableDescription("FunctionPrincipalDirigeant", typeof(SYRANORStrings))]
	PD,
	[LocalizableDescription("FunctionAutre", typeof(SYRANORStrings))]
	Undefined
}
