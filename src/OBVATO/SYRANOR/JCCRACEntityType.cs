/*
 * Entity kinds, each tied to a localized description, with NONE shown as undefined.
 */
using OBVATO.Utilities;

namespace OBVATO.SYRANOR;

public enum JCCRACEntityType
{
	[LocalizableDescription("TxtUndefined", typeof(SYRANORStrings))]
	NONE,
	[LocalizableDescription("EntityCIE", typeof(SYRANORStrings))]
	CIE,
	[LocalizableDescription("EntityPHY", typeof(SYRANORStrings))]
	PHY,
	[LocalizableDescription("EntitySOC", typeof(SYRANORStrings))]
	SOC
}
