/*
 * Reads the privileges that roles hold on one sequence. It passes sequence-specific SQL pieces to
 * the base ACL query and turns the resulting flag values into SequenceAccessPrivileges.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The privileges of the roles on a sequence (SELECT, UPDATE, USAGE), read from
    /// pg_class.relacl.
    /// </summary>
    internal class DASequenceAccessPrivileges : DAAccessPrivileges
    {
        public DASequenceAccessPrivileges(DbStorage storage)
            : base(storage)
        {
        }

        protected override QueryBuilder BuildPrivilegesQuery()
        {
            // When relacl is null, acldefault('s', owner) supplies the owner's default sequence
            // privileges. relkind 'S' limits the match to sequences, which are found by the schema
            // and name parameters.
            return BuildAclQuery(
                "pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace", "COALESCE(c.relacl, acldefault('s', c.relowner))",
                "c.relkind = 'S' AND n.nspname = @schema AND c.relname = @name");
        }

        protected override AccessPrivileges CreatePrivileges(string userName, string objectName, string schemaName, int privileges)
        {
            return new SequenceAccessPrivileges(userName, objectName, schemaName, (SequencePrivileges)privileges);
        }

        protected override int ToFlag(string privilege)
        {
            return ToFlag<SequencePrivileges>(privilege);
        }
    }
}
