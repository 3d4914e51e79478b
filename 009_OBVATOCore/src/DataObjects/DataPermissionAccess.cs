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
		Delete = 4
	}
}
