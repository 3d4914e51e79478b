/*
 * Names the two mandatory attributes that link a role to a user login.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum RoleLinkAttributes
	{
		// mandatory
		RoleId,
		UserLoginId,

	}
}
