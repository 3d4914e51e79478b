namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// The actions on a kind of object that the permission manager is asked about
    /// (PermissionManager.CouldHaveAccess), with the ids of BTFeaturePermission.Actions.
    /// </summary>
    public enum EntityPermission
    {
        Read = BTFeaturePermission.Actions.Read,
        Write = BTFeaturePermission.Actions.Write,
        Delete = BTFeaturePermission.Actions.Delete,
        Modify = BTFeaturePermission.Actions.Modify,
    }
}
