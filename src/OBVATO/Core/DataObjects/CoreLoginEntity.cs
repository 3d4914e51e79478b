namespace OBVATO.Core.DataObjects;

/// <summary>
/// Values are positional, so new members belong at the end.
/// </summary>
public enum CoreLoginEntity
{
	UserLogin,
	UserSession,
	Role,
	RoleLink,
	DataPermission,
	FeaturePermission,
	FeaturePermissionDefinition,
	UserAlias,
	AccessType,

	// Other names callers give the same tables.
	UserAuth = UserLogin,

	// Other names callers give the same values.
	USER = UserLogin,
	Login = UserLogin,
	ClassId = UserLogin,
	Application = UserLogin,
	Alias = UserAlias,
}
