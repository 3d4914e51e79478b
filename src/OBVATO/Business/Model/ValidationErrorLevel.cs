namespace OBVATO.Business.Model
{
	/// <summary>
	/// Levels of a validation message (ValidationResult.ErrorLevel): a warning lets the user save.
	/// </summary>
	public enum ValidationErrorLevel
	{
		Warning = OBVATO.Core.DataObjects.ValidationManager.c_WarningErrorLevel
	}
}
