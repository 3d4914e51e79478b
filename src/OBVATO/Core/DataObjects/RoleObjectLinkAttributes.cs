/*
 * Names the attributes that link a role to an object, with an Exclude flag.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum RoleObjectLinkAttributes
	{
		// mandatory
		RoleId,
		ObjectId,
		ObjectClassId,
		Exclude,
	}
}
