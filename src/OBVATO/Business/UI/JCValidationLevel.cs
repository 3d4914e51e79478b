using OBVATO.Core.DataObjects;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Validation levels of the import items' messages, as ValidationManager.GetMessages reads
    /// them (0 = errors, 1 = warnings too, 2 = all).
    /// </summary>
    public enum JCValidationLevel
    {
        Error = 0,
        Warning = ValidationManager.c_WarningErrorLevel,
        All = 2
    }
}
