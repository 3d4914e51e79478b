/*
 * Flags for sequence privileges, one bit each; All combines Select, Update and Usage into 0x07.
 */
using System;

namespace OBVATO.Core.DataObjects
{
	[Flags]
	public enum SequencePrivileges
	{
		None   = 0x00,
		Select = 0x01,
		Update = 0x02,
		Usage  = 0x04,
		All    = Select | Update | Usage,
	}
}
