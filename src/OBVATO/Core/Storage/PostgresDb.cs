namespace OBVATO.Core.Storage
{
    /// <summary>
    /// A PostgreSQL database described by its name only: it carries no schema, so Initialize
    /// creates nothing. Used for the server's maintenance database ("postgres") and for databases
    /// whose schemas are added one by one (AddSchema, RegisterSchema).
    /// </summary>
    public class PostgresDb : DatabaseDescriptor
    {
        public PostgresDb(string name, bool checkParentAndDependencies = true)
            : base(name, checkParentAndDependencies)
        {
        }

        public override bool IsKindOf(DbStorage storage)
        {
            return storage is PostgresDbStorage;
        }

        protected override void BuildSchemasList()
        {
            // The list stays empty: the schemas of such a database are added by its users.
        }
    }
}
