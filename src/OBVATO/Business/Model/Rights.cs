using OBVATO.Classes;

namespace OBVATO.Business.Model
{
	/// <summary>
	/// The rights asked with a ClassIdEnum feature, as the permission action ids.
	/// </summary>
	public enum Rights
	{
		Read = PermissionActionIds.View,
		Write = PermissionActionIds.Modify
	}
}
