using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The privileges of the roles on a table or a view (SELECT, INSERT, UPDATE, DELETE, TRUNCATE,
    /// REFERENCES, TRIGGER), read from pg_class.relacl.
    /// </summary>
    internal class DATableAccessPrivileges : DAAccessPrivileges
    {
        public DATableAccessPrivileges(DbStorage storage)
            : base(storage)
        {
        }

        protected override QueryBuilder BuildPrivilegesQuery()
        {
            return BuildAclQuery(
                "pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace", "COALESCE(c.relacl, acldefault('r', c.relowner))",
                "c.relkind IN ('r', 'p', 'v', 'm', 'f') AND n.nspname = @schema AND c.relname = @name");
        }

        protected override AccessPrivileges CreatePrivileges(string userName, string objectName, string schemaName, int privileges)
        {
            return new TableAccessPrivileges(userName, objectName, schemaName, (TablePrivileges)privileges);
        }

        protected override int ToFlag(string privilege)
        {
            return ToFlag<TablePrivileges>(privilege);
        }
    }
}
