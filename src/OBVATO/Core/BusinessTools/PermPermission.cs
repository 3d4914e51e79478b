namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Permission feature ids by area, for PermissionManager.HasAccess(featureId, actionId, context).
    /// </summary>
    public static class PermPermission
    {
        public static class System
        {
            /// <summary>
            /// Lets the statistics reports count the matters that the user's restrictions hide. Its
            /// id is the free slot after FeatureIds.ReportParameterised in the report block.
            /// </summary>
            public const int OverwriteFolderStatsSecurity = -1513;
        }
    }
}
