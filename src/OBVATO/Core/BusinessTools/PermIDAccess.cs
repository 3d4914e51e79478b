namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Action ids for PermissionManager.HasAccess on features that are granted or not.
    /// </summary>
    public static class PermIDAccess
    {
        /// <summary>The feature is granted: the read action of BTFeaturePermission.Actions.</summary>
        public const int Grant = BTFeaturePermission.Actions.Read;
    }
}
