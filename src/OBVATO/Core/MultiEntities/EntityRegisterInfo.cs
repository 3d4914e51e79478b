namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// What a registration of an entity (a firm's database) on the hub gives: its name, the
    /// e-mail of its owner's account, the application environment it runs in, the backup of a
    /// template to start from, the kind of database and the entity it belongs to.
    /// </summary>
    public class EntityRegisterInfo
    {
        public string EntityName { get; set; }
        public string Email { get; set; }
        public string AppEnvironmentKey { get; set; }
        public string TemplateBackupName { get; set; }
        public string DatabaseType { get; set; }
        public string ParentEntityKey { get; set; }

        /// <summary>
        /// A name, the owner's e-mail and the application environment are needed.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrWhiteSpace(EntityName)
                && !string.IsNullOrWhiteSpace(Email)
                && !string.IsNullOrWhiteSpace(AppEnvironmentKey);
        }
    }
}
