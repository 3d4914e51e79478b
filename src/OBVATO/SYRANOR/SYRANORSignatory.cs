/*
 * Two signatory kinds, each with localized text; Personne, being first, is the default.
 */
using OBVATO.Utilities;

namespace OBVATO.SYRANOR;

public enum SYRANORSignatory
{
	[LocalizableDescription("PersonneTxt", typeof(SYRANORStrings))]
	Personne,
	[LocalizableDescription("RepresentantTxt", typeof(SYRANORStrings))]
	Representant
}
