using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Maps an alternate user name to a login.
	/// </summary>
	public enum UserAliasAttributes
	{
		UserName,
		UserLoginId,

		// Other names callers give the same values.
		AliasName = UserName,
	}
}
