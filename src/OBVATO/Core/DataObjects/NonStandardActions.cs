namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The actions of a feature permission beyond the standard ones (BTFeaturePermission.Actions:
    /// Read 1, Write 2, Delete 4, Modify 8): running a script or a check.
    /// </summary>
    public enum NonStandardActions
    {
        Execute = 16,
    }
}
