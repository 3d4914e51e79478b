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
	}
}
