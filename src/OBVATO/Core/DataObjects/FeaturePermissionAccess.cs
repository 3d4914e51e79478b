using System;

namespace OBVATO.Core.DataObjects
{
	/* A special value is used when this access is deined to highlight the problem of a
       error in the FeaturePermissionStatus cache when it tries to get access for this action */

	[Flags]
	public enum FeaturePermissionAccess
	{
		/// <summary>
		/// Denied is 0, so HasFlag(Denied) is always true; test for it with equality instead.
		/// </summary>
		Denied = 0,
		/// <summary>
		/// Restricted and Allowed are single bits, 1 and 2.
		/// </summary>
		Restricted = 1,
		Allowed = 2,

		// The other names that callers give the granted access.
		Full = Allowed, Read = Allowed, ReadOnly = Allowed, GRANTED = Allowed, Allow = Allowed, AllowAccess = Allowed, Grant = Allowed,
	}
}
