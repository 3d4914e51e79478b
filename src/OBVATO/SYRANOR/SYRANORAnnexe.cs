/*
 * Annex kinds, each tied to the localized title shown for that annex.
 */
using OBVATO.Utilities;

namespace OBVATO.SYRANOR;

public enum SYRANORAnnexe
{
	[LocalizableDescription("TxtAnnexeCapitalAction", typeof(SYRANORStrings))]
	CapitalActionPDF,
	[LocalizableDescription("TxtAnnexeLimiteActivité", typeof(SYRANORStrings))]
	LimiteActivitePDF,
	[LocalizableDescription("TxtAnnexeTransfertTitreAction", typeof(SYRANORStrings))]
	RestrictionsPDF,
	[LocalizableDescription("TxtAnnexeAutreDispositions", typeof(SYRANORStrings))]
	AutreDispositionPDF
}
