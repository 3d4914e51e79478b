using OBVATO.Core.BusinessTools;

namespace OBVATO.Core
{
    /// <summary>
    /// The rights asked of the permission manager for a feature, as action ids
    /// (BTFeaturePermission.Actions); Report is the right to print a feature's reports.
    /// </summary>
    public static class AccessRight
    {
        public const int View = BTFeaturePermission.Actions.Read;
        public const int Create = BTFeaturePermission.Actions.Write;
        public const int Delete = BTFeaturePermission.Actions.Delete;
        public const int Modify = BTFeaturePermission.Actions.Modify;
        public const int ModifierDonnees = BTFeaturePermission.Actions.Modify;
        public const int Report = 16;
        public const int JECS = 32;
    }
}
