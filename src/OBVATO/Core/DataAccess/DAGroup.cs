/*
 * Manages PostgreSQL roles used as groups: creating a group role, reading its members from the
 * pg_group and pg_roles catalogs, changing membership with GRANT and REVOKE, and granting the
 * database owner's role to a group or revoking it. Each public method logs through a method logger
 * and runs its statements on commands from the shared storage. Any exception is turned into a
 * Status by the storage and returned instead of thrown. Role names go inside double quotes after
 * EscapeIdentifier doubles embedded quotes, while names and oids used in lookups are bound as
 * builder parameters. IsGroup runs its own query on a separate storage reference, so Create, Grant
 * and Revoke each make an extra round trip before their main statement.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

using Npgsql;

using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Handles data access for groups.
    /// </summary>
    internal class DAGroup : DAIdentity
    {
        #region Logger

        /// <summary>
        /// Filled on first use by the Log property.
        /// </summary>
        private Logger m_logger;

        private Logger Log
        {
            get
            {
                // Lazy lookup with no locking.
                if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAGroup");
                return m_logger;
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DAGroup"/> class.
        /// </summary>
        /// <param name="storage">The storage.</param>
        public DAGroup(DbStorage storage) : base(storage)
        {
        }

        /// <summary>
        /// Creates the specified group name.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <returns>Completion status of the operation.</returns>
        public Status Create(string groupName)
        {
            Status status = Status.Success;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log))
            {
                // Owner of the current database, used so a new group can also be granted the
                // owner's role.
                string owner = m_storage.GetOwner();
                try
                {
                    using (DbCommand command = m_storage.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        // The command text may hold two statements, CREATE ROLE and, when the
                        // owner is a group, a GRANT of the owner role; building it already queries
                        // the database through IsGroup.
                        command.CommandText =
                            BuildCreateCommand(groupName, m_storage.DbDescriptor.Name, owner).CommandText;
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    ml.Error("an exception occurred when trying to create a new group. {0}", ex.Message);
                    // Any failure, including one from the GRANT after the role was already
                    // created, comes back as the status the storage maps the exception to.
                    status = m_storage.GetStatus(ex);
                }
            }
            return status;
        }

        /// <summary>
        /// Loads the specified group name.
        /// </summary>
        /// <param name="groupName">The group name.</param>
        /// <param name="members">The members.</param>
        /// <returns>Completion status of the operation.</returns>
        public Status Load(string groupName, IList members)
        {
            // Stays UnknownError until both queries have finished; only then is Success set.
            Status status = Status.UnknownError;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log))
            {
                try
                {
                    using (new NpgsqlConnection())
                    {
                        uint gOid = 0;
                        string domain = "";
                        using (DbCommand command = m_storage.CreateCommand())
                        {
                            command.CommandType = CommandType.Text;
                            // The name passes through GetIdentifier and is then bound as a
                            // parameter of the pg_group lookup.
                            command.CommandText = BuildLoadCommand(GetIdentifier(groupName)).CommandText;
                            using (DbDataReader r = command.ExecuteReader())
                            {
                                // The domain comes from the caller's group name and is given to
                                // every member built below.
                                domain = Identity.GetDomainName(groupName);
                                // No pg_group row for the name means the group does not exist;
                                // returning here still disposes the reader and the command.
                                if (!r.HasRows) return Status.NotFound;
                                r.Read();
                                // grosysid is read as a 64-bit integer and narrowed to uint to
                                // match the oid parameter of the member query.
                                gOid = (uint)r.GetInt64(0);
                            }
                        }

                        using (DbCommand command = m_storage.CreateCommand())
                        {
                            // The second query lists the roles whose oids appear in this group's
                            // member list.
                            command.CommandText = BuildLoadMembersCommand(gOid).CommandText;
                            using (DbDataReader r = command.ExecuteReader())
                            {
                                if (r.HasRows)
                                {
                                    while (r.Read())
                                    {
                                        // Members are appended to the caller's list; if reading
                                        // fails midway, the entries added so far stay in it and
                                        // the mapped error status is returned.
                                        Identity identity = GetIdentity(r, domain);
                                        members.Add(identity);
                                    }
                                }
                            }
                        }
                        status = Status.Success;
                    }
                }
                catch (Exception ex)
                {
                    ml.Error("an exception occurred when trying to load a group. {0}", ex.Message);
                    status = m_storage.GetStatus(ex);
                }
            }
            return status;
        }

        /// <summary>
        /// Deletes the members.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="deletedItems">The deleted items.</param>
        /// <returns>Completion status of the operation.</returns>
        public Status DeleteMembers(string groupName, IList deletedItems)
        {
            Status status = Status.Success;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log))
            {
                // An empty list returns Success without touching the database.
                if (deletedItems.Count > 0)
                {
                    try
                    {
                        using (DbCommand command = m_storage.CreateCommand())
                        {
                            command.CommandType = CommandType.Text;
                            // One REVOKE per identity, reusing the same command; the first failure
                            // stops the loop, and statements that already ran are not rolled back
                            // by this method.
                            foreach (Identity identity in deletedItems)
                            {
                                // REVOKE group FROM role takes the identity out of the group. For
                                // example, group sales and identity role1 give REVOKE "sales" FROM
                                // "role1";
                                command.CommandText = string.Format("REVOKE \"{0}\" FROM \"{1}\";"
                                                                  , EscapeIdentifier(GetIdentifier(groupName))
                                                                  , EscapeIdentifier(GetIdentifier(identity)));
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ml.Error("an exception occurred when trying to remove users from a group. {0}", ex.Message);
                        status = m_storage.GetStatus(ex);
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Adds the members.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="addedItems">The added items.</param>
        /// <returns>Completion status of the operation.</returns>
        public Status AddMembers(string groupName, IList addedItems)
        {
            Status status = Status.Success;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log))
            {
                if (addedItems.Count > 0)
                {
                    try
                    {
                        using (DbCommand command = m_storage.CreateCommand())
                        {
                            command.CommandType = CommandType.Text;
                            foreach (Identity identity in addedItems)
                            {
                                // GRANT group TO role makes the identity a member; the loop and
                                // failure behavior match DeleteMembers.
                                command.CommandText = string.Format("GRANT \"{0}\" TO \"{1}\";"
                                                                  , EscapeIdentifier(GetIdentifier(groupName))
                                                                  , EscapeIdentifier(GetIdentifier(identity)));
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ml.Error("an exception occurred when trying to add users to a group. {0}", ex.Message);
                        status = m_storage.GetStatus(ex);
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Grants the database owner's rights to the group.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <returns>Success or failure.</returns>
        public Status Grant(string groupName)
        {
            Status status = Status.Success;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log))
            {
                string owner = m_storage.GetOwner();
                // The owner-role grant is only made when the owner role appears in pg_group;
                // otherwise no statement runs and UnknownError is returned.
                if (!IsGroup(owner))
                {
                    ml.Error("The owner of the database is not a group.");
                    return Status.UnknownError;
                }

                try
                {
                    using (DbCommand command = m_storage.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        // A single GRANT statement making the group a member of the owner role.
                        command.CommandText =
                            BuildGrantCommand(groupName, m_storage.DbDescriptor.Name, owner).CommandText;
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    ml.Error("an exception occurred when trying to grant access to a group. {0}", ex.Message);
                    status = m_storage.GetStatus(ex);
                }
            }
            return status;
        }

        /// <summary>
        /// Revokes the database owner's rights from the group.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <returns>Success or failure.</returns>
        public Status Revoke(string groupName)
        {
            Status status = Status.Success;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log))
            {
                string owner = m_storage.GetOwner();
                // Same owner check as Grant; nothing is revoked when the owner is not a group.
                if (!IsGroup(owner))
                {
                    ml.Error("The owner of the database is not a group.");
                    return Status.UnknownError;
                }

                try
                {
                    using (DbCommand command = m_storage.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        command.CommandText =
                            BuildRevokeCommand(groupName, m_storage.DbDescriptor.Name, owner).CommandText;
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    ml.Error("an exception occurred when trying to revoke access from a group. {0}", ex.Message);
                    status = m_storage.GetStatus(ex);
                }
            }
            return status;
        }

        /// <summary>
        /// Gets the identity.
        /// </summary>
        /// <param name="record">The record.</param>
        /// <param name="domain">The domain.</param>
        /// <returns>Identity.</returns>
        private Identity GetIdentity(IDataRecord record, string domain)
        {
            Identity identity = null;

            // Columns follow BuildLoadMembersCommand: oid, rolname, rolcanlogin.
            uint id = (uint)record.GetInt64(0);
            string name = record.GetString(1);
            string domainName = (domain != null) ? domain : null;
            // A role that can log in becomes a User, and any other role becomes a Group.
            if (record.GetBoolean(2))
            {
                identity = new User(id, domainName, GetName(name), null, null);
            }
            else
            {
                identity = new Group(id, domainName, GetName(name), null);
            }
            return identity;
        }

        /// <summary>
        /// Doubles the double quotes of an identifier placed between double quotes.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns>Escaped identifier.</returns>
        private static string EscapeIdentifier(string identifier)
        {
            // Doubling quotes keeps a name from closing the quoted identifier early. For example,
            // a"b becomes a""b, written as "a""b"; null passes through as null.
            return identifier == null ? null : identifier.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Builds a query to create a group.
        /// </summary>
        /// <param name="groupName">The group name.</param>
        /// <param name="database">The database.</param>
        /// <param name="owner">The owner.</param>
        /// <returns>Query.</returns>
        private QueryBuilder BuildCreateCommand(string groupName, string database, string owner)
        {
            QueryBuilder qb = new PostgresQueryBuilder();
            // The group role gets no superuser, database-creation, role-creation or replication
            // rights, and INHERIT so that it takes on the privileges of roles granted to it, such
            // as the owner role.
            qb += "CREATE ROLE \"" + EscapeIdentifier(groupName) + "\"";
            qb += "NOSUPERUSER INHERIT NOCREATEDB NOCREATEROLE NOREPLICATION;";
            // This check runs a catalog query while the command is still being built.
            if (IsGroup(owner))
            {
                qb += BuildGrantCommand(groupName, database, owner).CommandText;
            }
            return qb;
        }

        /// <summary>
        /// Builds a load command for a group.
        /// </summary>
        /// <param name="groupName">The group name.</param>
        /// <returns>Query.</returns>
        private QueryBuilder BuildLoadCommand(string groupName)
        {
            QueryBuilder qb = new PostgresQueryBuilder();
            qb += "SELECT pg_group.grosysid";
            qb += "FROM pg_group";
            // The name is bound as a parameter, and the single result column is the group's id.
            qb += "WHERE pg_group.groname = " + qb.FormatParam(groupName) + ";";
            return qb;
        }

        /// <summary>
        /// Builds the load members command.
        /// </summary>
        /// <param name="groupOID">The group oid.</param>
        /// <returns>Query.</returns>
        private QueryBuilder BuildLoadMembersCommand(uint groupOID)
        {
            QueryBuilder qb = new PostgresQueryBuilder();
            qb += "SELECT pg_roles.oid,";
            qb += "       pg_roles.rolname,";
            qb += "       pg_roles.rolcanlogin";
            qb += "FROM pg_roles";
            qb += "WHERE pg_roles.oid = ";
            // grolist holds the member oids as an array; the cast to OID[] lets ANY compare each
            // of them against pg_roles.oid.
            qb += "       ANY((SELECT pg_group.grolist";
            qb += "            FROM pg_group";
            qb += "            WHERE pg_group.grosysid = " + qb.FormatParam(groupOID) + ")::OID[])";
            // Roles whose validity time has passed are skipped, and NULL means no expiry.
            qb += "       AND (pg_roles.rolvaliduntil IS NULL OR pg_roles.rolvaliduntil > current_timestamp)";
            qb += "ORDER BY pg_roles.rolname;";
            return qb;
        }

        /// <summary>
        /// Builds the grant command.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="database">The database.</param>
        /// <param name="owner">The owner.</param>
        /// <returns>Query.</returns>
        private QueryBuilder BuildGrantCommand(string groupName, string database, string owner)
        {
            // GRANT owner TO group makes the group a member of the owner role, so with INHERIT it
            // gains the owner's privileges.
            return new PostgresQueryBuilder() + "GRANT \"" + EscapeIdentifier(owner) + "\" TO \"" + EscapeIdentifier(groupName) + "\";";
        }

        /// <summary>
        /// Builds the revoke command.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="database">The database.</param>
        /// <param name="owner">The owner.</param>
        /// <returns>Query.</returns>
        private QueryBuilder BuildRevokeCommand(string groupName, string database, string owner)
        {
            // The reverse of BuildGrantCommand: it ends the group's membership in the owner role.
            return new PostgresQueryBuilder() + "REVOKE \"" + EscapeIdentifier(owner) + "\" FROM \"" + EscapeIdentifier(groupName) + "\";";
        }

        /// <summary>
        /// Builds the get owner query.
        /// </summary>
        /// <param name="database">The database.</param>
        /// <returns>Query.</returns>
        private string BuildGetOwnerQuery(string database)
        {
            QueryBuilder qb = new PostgresQueryBuilder();
            // Returns the name of the role that owns the named database, with the database name
            // bound as a parameter.
            qb += "SELECT r.rolname";
            qb += "FROM pg_roles r";
            qb += "JOIN pg_database d ON d.datdba = r.oid";
            qb += "WHERE d.datname=" + qb.FormatParam(database);
            return qb.CommandText;
        }

        /// <summary>
        /// Determines whether role is a group.
        /// </summary>
        /// <param name="roleName">Name of the role.</param>
        /// <returns>True or false.</returns>
        private bool IsGroup(string roleName)
        {
            bool isGroup = false;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log))
            {
                // A separate storage reference is opened around the query and closed either way,
                // with the exception handed to Close on failure.
                DbStorageRef r = m_storage.NewReference();
                try
                {
                    r.Open();
                    using (DbCommand command = m_storage.CreateCommand())
                    {
                        command.CommandText = BuildCheckGroupQuery(roleName);
                        // The result is true only when pg_group has a row for the name.
                        isGroup = command.ExecuteScalar().CastTo<bool>();
                        r.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and not rethrown, so a failed check reads as not a group.
                    r.Close(ex);
                    ml.Error("an exception occurred when trying to get owner of the database. {0}", ex.Message);
                }
            }
            return isGroup;
        }

        /// <summary>
        /// Builds the check group query.
        /// </summary>
        /// <param name="roleName">Name of the role.</param>
        /// <returns>Query.</returns>
        private string BuildCheckGroupQuery(string roleName)
        {
            QueryBuilder qb = new PostgresQueryBuilder();
            // Selects true for a matching group; a role that is not a group yields no row.
            qb += "SELECT true";
            qb += "FROM pg_group";
            qb += "WHERE groname=" + qb.FormatParam(roleName);
            return qb.CommandText;
        }
    }
}
