namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// The access rights asked of PermissionManager.CouldHaveAccess by the document tools, as
    /// action ids (BTFeaturePermission.Actions).
    /// </summary>
    public enum BusinessAccessType
    {
        Read = BTFeaturePermission.Actions.Read,
        Write = BTFeaturePermission.Actions.Write,
        Delete = BTFeaturePermission.Actions.Delete,
        Modify = BTFeaturePermission.Actions.Modify
    }
}
