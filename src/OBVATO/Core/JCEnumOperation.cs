using OBVATO.Core.BusinessTools;

namespace OBVATO.Core
{
    /// <summary>
    /// The operations asked of PermissionManager.HasAccess by the screens, as action ids
    /// (BTFeaturePermission.Actions): Access is the right to open the feature.
    /// </summary>
    public enum JCEnumOperation
    {
        Access = BTFeaturePermission.Actions.Read,
        Write = BTFeaturePermission.Actions.Write,
        Delete = BTFeaturePermission.Actions.Delete,
        Modify = BTFeaturePermission.Actions.Modify
    }
}
