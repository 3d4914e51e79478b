namespace OBVATO.Utilities
{
    /// <summary>
    /// The rights asked of the permission manager, cast to int as its action ids
    /// (OBVATO.Core.BusinessTools.BTFeaturePermission.Actions): Read = 1, Update = saving (read and modify) = 2.
    /// </summary>
    public enum AccessRights
    {
        Read = 1,
        Update = 2,
    }
}
