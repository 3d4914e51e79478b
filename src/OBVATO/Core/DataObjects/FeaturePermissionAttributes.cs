/*
 * Attribute keys granting a role an access level on one feature action.
 */
namespace OBVATO.Core.DataObjects
{
	public enum FeaturePermissionAttributes
	{
		FeatureId,
		ActionId,
		RoleId,
		Access
	}
}
