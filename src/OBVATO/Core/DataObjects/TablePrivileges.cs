/*
 * Flags for table privileges, one bit each; None is 0, and All sets all seven bits, 0x7F.
 */
using System;

namespace OBVATO.Core.DataObjects
{
	[Flags]
	public enum TablePrivileges
	{
		None       = 0x0000,
		Select     = 0x0001,
		Insert     = 0x0002,
		Update     = 0x0004,
		Delete     = 0x0008,
		Truncate   = 0x0010,
		References = 0x0020,
		Trigger    = 0x0040,
		All        = Select | Insert | Update | Delete | Truncate | References | Trigger,
	}
}
