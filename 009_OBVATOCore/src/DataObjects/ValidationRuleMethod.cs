namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// A validation rule reports its outcome through the result it is given.
	/// </summary>
	public delegate void ValidationRuleMethod(ValidationResult result);
}
