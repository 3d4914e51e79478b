namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// A permission that a part of the program declares: PermissionManager creates every
    /// non-abstract subclass it finds, calls Initialize, then reads its PermissionDescriptor.
    /// </summary>
    public abstract class PermissionDefinition
    {
        /// <summary>
        /// Builds PermissionDescriptor.
        /// </summary>
        public abstract void Initialize();

        public PermissionDescriptor PermissionDescriptor { get; protected set; }
    }
}
