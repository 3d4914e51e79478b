/*
 * Owner kinds for a name, each with a localized description.
 */
using OBVATO.Utilities;

namespace OBVATO.SYRANOR;

public enum SYRANORNameOwnerType
{
	[LocalizableDescription("Trademark", typeof(SYRANORStrings))]
	trademark,
	[LocalizableDescription("Corporation", typeof(SYRANORStrings))]
	corporation,
	[LocalizableDescription("BusinessName", typeof(SYRANORStrings))]
	businessname
}
