/*
 * Administrator functions as two-letter codes with localized descriptions, plus an Undefined
 * member for the not-applicable case.
 */
using OBVATO.Utilities;

namespace OBVATO.SYRANOR;

public enum SYRANORAdministrateurFunction
{
	[LocalizableDescription("FunctionPresident", typeof(SYRANORStrings))]
	PR,
	[LocalizableDescription("FunctionVicePresident", typeof(SYRANORStrings))]
	VP,
	[LocalizableDescription("FunctionSecretaire", typeof(SYRANORStrings))]
	SE,
	[LocalizableDescription("FunctionTresorier", typeof(SYRANORStrings))]
	TR,
	[LocalizableDescription("FunctionSecretaireTresorier", typeof(SYRANORStrings))]
	ST,
	[LocalizableDescription("FunctionAutre", typeof(SYRANORStrings))]
	AU,
	[LocalizableDescription("FunctionAdministrateur", typeof(SYRANORStrings))]
	AD,
	[LocalizableDescription("NonApplicableFunction", typeof(SYRANORStrings))]
	Undefined
}
