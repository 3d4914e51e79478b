namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The bits of FeaturePermissionDefinition.AvailableFlags: the actions that may be allowed on
    /// a feature (RpRole reads them as 1 view, 2 edit, 4 add, 8 delete).
    /// </summary>
    public static class FeaturePermissionAvailability
    {
        public const int NONE = 0;
        public const int READ = 1;
        public const int WRITE = 2;
        public const int ADD = 4;
        public const int DELETE = 8;
        public const int ALL = READ | WRITE | ADD | DELETE;
    }
}
