using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// The values are powers of two, so they combine; for example Read | Modify is 3 and all three
	/// together are 7.
	/// </summary>
	[Flags]
	public enum DataPermissionAccess
	{
		Read = 1,
		Modify = 2,
		Delete = 4,

		// The combinations callers name: read only, read and write, every right, and the rights
		// given to the user who creates the object (all of them).
		ReadOnly = Read,
		ReadWrite = Read | Modify,
		Full = Read | Modify | Delete,
		Create = Full,
	}
}
