using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Reads the privileges that the roles of the server hold on one object of a schema (a
    /// function, a sequence or a table), from the access list PostgreSQL keeps in its catalog (the default one of the owner when none was granted):
    /// one item per role, its privileges OR-ed together (PUBLIC for the grants to everybody).
    /// </summary>
    internal abstract class DAAccessPrivileges
    {
        private Logger m_logger;

        protected DAAccessPrivileges(DbStorage storage)
        {
            Storage = storage;
        }

        public DbStorage Storage { get; private set; }

        /// <summary>
        /// The rows (role name, privilege name as PostgreSQL writes it, e.g. SELECT) of the object
        /// named by the parameters @schema and @name.
        /// </summary>
        protected abstract QueryBuilder BuildPrivilegesQuery();

        /// <summary>
        /// The item of one role with its privilege flags.
        /// </summary>
        protected abstract AccessPrivileges CreatePrivileges(string userName, string objectName, string schemaName, int privileges);

        /// <summary>
        /// The flag of a privilege name (0 when the object kind has no such privilege).
        /// </summary>
        protected abstract int ToFlag(string privilege);

        internal Status GetAccessPrivilegesList<T>(AccessPrivilegesCollection<T> list, string objectName, string schemaName) where T : AccessPrivileges
        {
            Dictionary<string, int> privileges = new Dictionary<string, int>();
            List<string> users = new List<string>();
            try
            {
                using (DbCommand command = Storage.CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    command.CommandText = BuildPrivilegesQuery().CommandText;
                    AddParameter(command, "schema", schemaName);
                    AddParameter(command, "name", objectName);
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string user = reader.GetString(0);
                            if (!privileges.ContainsKey(user))
                            {
                                privileges[user] = 0;
                                users.Add(user);
                            }
                            privileges[user] |= ToFlag(reader.GetString(1));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("an exception occurred when reading the privileges of {0}.{1}. {2}", schemaName, objectName, e.Message);
                return Storage.GetStatus(e);
            }

            foreach (string user in users)
            {
                list.Add((T)CreatePrivileges(user, objectName, schemaName, privileges[user]));
            }
            return Status.Success;
        }

        /// <summary>
        /// The (role, privilege) rows of the access list column (relacl, proacl) of the catalog
        /// rows that "from" and "where" select.
        /// </summary>
        protected QueryBuilder BuildAclQuery(string from, string aclColumn, string where)
        {
            return Storage.CreateQueryBuilder()
                + "SELECT COALESCE(r.rolname, 'PUBLIC'), a.privilege_type"
                + "FROM " + from + " CROSS JOIN LATERAL aclexplode(" + aclColumn + ") a"
                + "LEFT JOIN pg_roles r ON r.oid = a.grantee"
                + "WHERE " + where;
        }

        private static void AddParameter(DbCommand command, string name, string value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = DbType.String;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }

        protected static int ToFlag<TPrivileges>(string privilege) where TPrivileges : struct
        {
            TPrivileges flag;
            return Enum.TryParse(privilege, true, out flag) ? Convert.ToInt32(flag) : 0;
        }

        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAAccessPrivileges")); }
        }
    }
}
