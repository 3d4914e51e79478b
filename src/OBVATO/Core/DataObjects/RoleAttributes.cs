using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Lists the fields of a role: a name plus a system id.
	/// </summary>
	public enum RoleAttributes
	{
		Name,
		SystemId,

		// Other name callers give the system id: 0 or null for the roles that users made.
		Type = SystemId,
	}
}
