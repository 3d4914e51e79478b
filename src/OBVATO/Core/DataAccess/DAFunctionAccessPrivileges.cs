/*
 * Supplies the function-specific parts that DAAccessPrivileges uses to read and decode privileges:
 * the catalog query, the parsing of each privilege name into a flag, and the result object.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The privileges of the roles on a function (EXECUTE), read from pg_proc.proacl.
    /// </summary>
    internal class DAFunctionAccessPrivileges : DAAccessPrivileges
    {
        public DAFunctionAccessPrivileges(DbStorage storage)
            : base(storage)
        {
        }

        protected override QueryBuilder BuildPrivilegesQuery()
        {
            // When proacl is NULL the function still has PostgreSQL's default privileges, so
            // acldefault('f', owner) stands in for them. The schema and the name come in as the
            // @schema and @name parameters.
            return BuildAclQuery(
                "pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace", "COALESCE(p.proacl, acldefault('f', p.proowner))",
                "n.nspname = @schema AND p.proname = @name");
        }

        protected override AccessPrivileges CreatePrivileges(string userName, string objectName, string schemaName, int privileges)
        {
            // The int is the combined flag value, cast straight to FunctionPrivileges.
            return new FunctionAccessPrivileges(userName, objectName, schemaName, (FunctionPrivileges)privileges);
        }

        protected override int ToFlag(string privilege)
        {
            return ToFlag<FunctionPrivileges>(privilege);
        }
    }
}
