namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// The actions asked of the permission manager (PermissionManager.HasAccess, GetAccess...):
    /// reading, saving (read and modify), modifying and deleting. Read, Write and Delete are the
    /// ids the collections pass (1, 2 and 4).
    /// </summary>
    public static class BTFeaturePermission
    {
        public static class Actions
        {
            public const int Read = 1;
            public const int Write = 2;
            public const int Delete = 4;
            public const int Modify = 8;
        }
    }
}
