namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A validation rule: it fills the result with an error message when the value is not valid.
    /// </summary>
    public delegate void ValidationRuleMethod(ValidationResult result);
}
