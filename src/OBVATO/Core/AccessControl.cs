namespace OBVATO.Core
{
    /// <summary>
    /// Feature ids of access checks that FeatureIds does not name, for
    /// PermissionManager.HasAccess(featureId, actionId, context). They go on from the general
    /// features (-101 to -109); a feature with no definition in the permission catalog is denied.
    /// </summary>
    public enum AccessControlEntity
    {
        /// <summary>
        /// Exporting from a matter instance, apart from the right to view it (LedgerModule).
        /// </summary>
        Export_From_Instance = -110
    }

    /// <summary>
    /// Actions of those features, beside BTFeaturePermission.Actions (Read 1, Write 2, Delete 4,
    /// Modify 8).
    /// </summary>
    public enum AccessControlPermission
    {
        Export = 16
    }
}
