namespace OBVATO.Core.DataObjects;

/// <summary>
/// AttributionFailedEmail belongs to the form group, alongside IsPublic.
/// </summary>
public enum FormGroupAttributes
{
	Name,
	IsPublic,
	AttributionFailedEmail
}
