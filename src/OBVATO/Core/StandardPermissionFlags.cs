using OBVATO.Core.BusinessTools;

namespace OBVATO.Core
{
    /// <summary>
    /// The action ids of the standard permissions on the business objects.
    /// </summary>
    public static class StandardPermissionFlags
    {
        public const int View = BTFeaturePermission.Actions.Read;
        public const int Save = BTFeaturePermission.Actions.Write;
        public const int Delete = BTFeaturePermission.Actions.Delete;
    }
}
