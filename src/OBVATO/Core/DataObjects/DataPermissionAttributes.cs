/*
 * Attribute keys granting one user login an access level on one object.
 */
namespace OBVATO.Core.DataObjects;

public enum DataPermissionAttributes
{
	ObjectClassId,
	ObjectId,
	UserLoginId,
	Access,
	NotifyUserOnVDRChanges
}
