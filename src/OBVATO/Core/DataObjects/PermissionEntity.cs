namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Entities of the permission schemas. The permission steps register no table of their own:
    /// their scripts fill the roles and permissions kept by the business schema.
    /// </summary>
    public enum PermissionEntity
    {
    }
}
