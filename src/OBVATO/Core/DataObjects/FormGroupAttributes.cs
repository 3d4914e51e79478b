namespace OBVATO.Core.DataObjects;

/// <summary>
/// AttributionFailedEmail belongs to the form group, alongside IsPublic.
/// </summary>
public enum FormGroupAttributes
{
	Name,
	IsPublic,
	AttributionFailedEmail,
	// Other names callers give the same value: the form wizard's public mode loads the groups
	// flagged IsPrivate = true, i.e. the public ones; the mandate settings offer those groups.
	IsPrivate = IsPublic,
	Enabled = IsPublic,
}
