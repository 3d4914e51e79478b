using OBVATO.Core.BusinessTools;

namespace OBVATO.Core
{
    /// <summary>
    /// The permission action ids as PermissionManager.HasAccess takes them
    /// (BTFeaturePermission.Actions), under the name the licensing rights use.
    /// </summary>
    public enum e_Access
    {
        Read = BTFeaturePermission.Actions.Read,
        Write = BTFeaturePermission.Actions.Write,
        Delete = BTFeaturePermission.Actions.Delete,
        Modify = BTFeaturePermission.Actions.Modify
    }
}
