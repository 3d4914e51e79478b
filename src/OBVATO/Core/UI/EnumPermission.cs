namespace OBVATO.Core.UI
{
	/// <summary>
	/// Actions of a feature permission, as PermissionManager.HasAccess takes them (4 is the delete
	/// action, as for the deletion of a matter).
	/// </summary>
	public enum EnumPermission
	{
		Delete = 4
	}
}
