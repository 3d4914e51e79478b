namespace OBVATO.Classes
{
    /// <summary>
    /// Classe de constances des Id de Role système
    /// </summary>
    public static class RoleSystemId
    {
        /// <summary>
        /// System role ids start at 1.
        /// </summary>
        public static readonly int SystemAdmin          = 1;
        public static readonly int RestrictedUsers      = 2;
        public static readonly int VirutalMinuteBookUsers = 3;
        public static readonly int InvitedUsers = 4;
    }
}
