/*
 * Maps application User objects onto PostgreSQL login roles, and onto a business."user" table that
 * links a role name to an actor id. Create, deactivate, drop and password-change operations build
 * statements with escaped role names and a password from ComputePassword. Load fills the user's
 * oid and role-creation right from pg_roles, Save upserts the actor link, and FetchActor reads it
 * back. Each public method returns InvalidArguments for a null user and turns any exception into a
 * Status through the storage instead of throwing. Role names always come from GetIdentifier, which
 * this class does not define.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;

using OBVATO.Core.DataObjects;

using OBVATO.Core.Storage;

using OBVATO.Utilities;
using OBVATO.Utilities.Diagnostics;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;


namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Encapsulates User data access services.
    /// </summary>
    internal class DAUser : DAIdentity
    {
        #region -- Attributes  --
        /// <summary>
        /// Created on first use by the Log property.
        /// </summary>
        private Logger m_logger = null;
        #endregion

        #region --   Methods   --
        /// <summary>
        /// Internal users return their password as plain text. Other users get the MD5 of the UTF-8
        /// bytes of the password followed by GetIdentifier, written as 32 lowercase hex characters.
        /// Example: password "pw" with identifier "alice" hashes the text "pwalice".
        /// </summary>
        internal static string ComputePassword(User user)
        {
            if (user.IsInternal)
                return user.Password.ToPlainTextString();
            //
            // Compute the hash.
            StringBuilder sb = new StringBuilder();
            // The provider is disposed as soon as the hash is computed.
            using (System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider())
            {
                byte[] byteString = System.Text.Encoding.UTF8.GetBytes(user.Password.ToPlainTextString() + GetIdentifier(user));
                byteString = md5.ComputeHash(byteString);
                foreach (byte t in byteString)
                {
                    // "x2" gives two lowercase hex digits per byte, so 16 bytes become 32
                    // characters.
                    sb.Append(t.ToString("x2").ToLower());
                }
            }
            return sb.ToString();
        }


        #region - constructor -
        /// <summary>
        /// Create an instance of DAUser.
        /// </summary>
        /// <param name="storage">Specifies the storage.</param>
        public DAUser(DbStorage storage) : base(storage)
        {   }
        #endregion


        #region   access methods
        /// <summary>
        /// Create a new user on the database.
        /// </summary>
        /// <param name="user">User to be created.</param>
        /// <param name="roleOptions">Role options.</param>
        /// <param name="grantUser">Role to be granted to the user.</param>
        /// <returns>A status.</returns>
        public Status Create(User user, string roleOptions, string grantUser = null)
        {
            // Stays Success unless Save returns something else or an exception is converted below.
            Status status = Status.Success;
            //
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Create"))
            {
                //
                // check the user param
                if (user == null)
                {
                    ml.Error("user argument is not defined!");
                    return Status.InvalidArguments;
                }
                try
                {
                    using (DbCommand command = m_storage.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        // Build the string to grant privileges
                        if (user.CanManageUsers)
                        {
                            // Appends to whatever options the caller passed, so CanManageUsers
                            // always adds these rights on top of them.
                            roleOptions += " CREATEDB SUPERUSER CREATEROLE";
                        }

                        QueryBuilder queryBuilder = m_storage.CreateQueryBuilder();
                        queryBuilder += "CREATE ROLE ";

                        // The role name is escaped as an identifier, and the computed password is
                        // formatted as a parameter value.
                        queryBuilder += queryBuilder.EscapeName(GetIdentifier(user));
                        queryBuilder += " PASSWORD ";
                        queryBuilder += queryBuilder.FormatParam(ComputePassword(user));
                        queryBuilder += " " + roleOptions + ";";

                        // The GRANT is appended to the same command text after the semicolon, so
                        // both statements go out in one ExecuteNonQuery.
                        if (!string.IsNullOrWhiteSpace(grantUser))
                        {
                            queryBuilder += "GRANT ";
                            queryBuilder += queryBuilder.EscapeName(grantUser);
                            queryBuilder += " TO ";
                            queryBuilder += queryBuilder.EscapeName(GetIdentifier(user));
                        }

                        command.CommandText = queryBuilder.CommandText;
                        // Runs before the actor link is saved, so the role exists by the time Save
                        // runs.
                        command.ExecuteNonQuery();
                        //
                        // save the actor
                        if (user.Actor != null)
                        {
                            // Runs only when an actor is set, because Save reads user.Actor.Id.
                            // Its status becomes the return value.
                            status = Save(user);
                        }
                    }

                }
                catch (Exception e)
                {
                    ml.Error("an exception occurred when trying to create a new user. {0}", e.Message);
                    // The storage maps the exception to a Status for the caller.
                    status = m_storage.GetStatus(e);
                }
            }
            //
            return status;
        }
        /// <summary>
        /// Deactivate a user.
        /// </summary>
        /// <param name="user">User to be deactivated.</param>
        /// <returns>A status.</returns>
        public Status Deactivate(User user)
        {
            Status status = Status.Success;
            //
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "DeactivateUser"))
            {
                //
                // check the user param
                if (user == null)
                {
                    ml.Error("user argument is not defined!");
                    return Status.InvalidArguments;
                }
                try
                {
                    using (DbCommand command = m_storage.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        QueryBuilder queryBuilder = m_storage.CreateQueryBuilder();
                        // Sets VALID UNTIL to the current local time, written in invariant format,
                        // which ends password logins from now on. The next statement then ends
                        // sessions already open.
                        command.CommandText = string.Format("ALTER ROLE {0} WITH VALID UNTIL '{1}';",
                            queryBuilder.EscapeName(GetIdentifier(user)),
                            DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                        command.ExecuteNonQuery();
                        // Calls pg_terminate_backend for every session in pg_stat_activity whose
                        // usename matches the role name.
                        command.CommandText = string.Format("SELECT pg_terminate_backend(pid) FROM pg_stat_activity where usename={0}",
                            queryBuilder.FormatParam(GetIdentifier(user), false));
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception e)
                {
                    ml.Error("an exception occurred when trying to create a new user. {0}", e.Message);
                    // Any failure, in either statement, is returned as a status.
                    status = m_storage.GetStatus(e);
                }
            }
            //
            return status;
        }
        /// <summary>
        /// Delete a user.
        /// </summary>
        /// <param name="user">User to be deleted.</param>
        /// <returns>A status.</returns>
        public Status Delete(User user)
        {
            Status status = Status.Success;
            //
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Delete"))
            {
                //
                // check the user param
                if (user == null)
                {
                    ml.Error("user argument is not defined!");
                    return Status.InvalidArguments;
                }
                try
                {
                    using (DbCommand command = m_storage.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        QueryBuilder queryBuilder = m_storage.CreateQueryBuilder();
                        // The role is dropped outright and business."user" is left unchanged. Any
                        // error from the server comes back as a status through the catch below.
                        queryBuilder += "DROP ROLE ";

                        queryBuilder += queryBuilder.EscapeName(GetIdentifier(user));
                        command.CommandText = queryBuilder.CommandText;

                        command.ExecuteNonQuery();
                    }

                }
                catch (Exception e)
                {
                    ml.Error("an exception occurred when trying to delete a user. {0}", e.Message);
                    status = m_storage.GetStatus(e);
                }
            }
            //
            return status;
        }
        /// <summary>
        /// Change the password of a user.
        /// </summary>
        /// <param name="user">User to have new password.</param>
        /// <param name="newPassord">New user password.</param>
        /// <returns></returns>
        public Status ChangePassword(User user, SecureString newPassord)
        {
            Status status = Status.Success;
            //
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "ChangeUserPassword"))
            {
                //
                // check the user param
                if (user == null)
                {
                    ml.Error("user argument is not defined!");
                    return Status.InvalidArguments;
                }
                //
                // check the user param
                if (newPassord == null)
                {
                    ml.Error("newPassord argument is not defined!");
                    return Status.InvalidArguments;
                }
                // ComputePassword reads the password from the user object, so a temporary User
                // built from the same domain and name carries the new password. The caller's user
                // object is not modified.
                User pseudoUser = new User(user.DomainName, user.Name, newPassord);
                try
                {
                    using (DbCommand command = m_storage.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        QueryBuilder queryBuilder = m_storage.CreateQueryBuilder();
                        command.CommandText = string.Format("ALTER ROLE {0} WITH PASSWORD {1};",
                                queryBuilder.EscapeName(GetIdentifier(pseudoUser)),
                                queryBuilder.FormatParam(ComputePassword(pseudoUser), false));
                        command.ExecuteNonQuery();
                    }

                }
                catch (Exception e)
                {
                    ml.Error("an exception occurred when trying to change the password of a user. {0}", e.Message);
                    status = m_storage.GetStatus(e);
                }
            }
            //
            return status;
        }
        /// <summary>
        /// Load the user from the associated role.
        /// </summary>
        /// <param name="user">User to be loaded.</param>
        /// <returns>Load status.</returns>
        public Status Load(User user)
        {
            Status status = Status.Success;
            //
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Load"))
            {
                try
                {
                    // A separate storage reference is opened for this query and always closed in
                    // the finally block.
                    DbStorageRef storageRef = m_storage.NewReference();

                    storageRef.Open(true);
                    try
                    {

                    using (DbCommand command = m_storage.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        QueryBuilder queryBuilder = m_storage.CreateQueryBuilder();
                        command.CommandText = string.Format("SELECT oid, rolcreaterole FROM pg_roles WHERE rolname = {0}", queryBuilder.FormatParam(GetIdentifier(user), false));

                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            if (!reader.HasRows)
                            {
                                // When no role has this name, the method returns NotFound, and the
                                // finally block still closes the reference.
                                return Status.NotFound;
                            }
                            reader.Read();
                            // The role oid is read as an unsigned 32-bit value.
                            user.Id = reader.GetFieldValue<uint>(0);
                            // The role-creation right maps to CanManageUsers, which Create sets
                            // through CREATEROLE.
                            user.CanManageUsers = reader.GetBoolean(1);
                        }
                    }
                    }
                    finally
                    {
                        storageRef.Close();
                    }

                }
                catch (Exception e)
                {
                    ml.Error("an exception occurred when trying to login. {0}", e.Message);
                    status = m_storage.GetStatus(e);
                }
            }
            //
            return status;
        }
        /// <summary>
        /// Save the user.
        /// </summary>
        /// <param name="user">User to be saved.</param>
        /// <returns>Save status.</returns>
        public Status Save(User user)
        {
            Status status = Status.Success;
            //
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Login"))
            {
                //
                // check argument.
                if (user == null)
                {
                    ml.Error("user argument is not defined!");
                    return Status.InvalidArguments;
                }
                try
                {
                    // Two statements are built: an UPDATE for an existing row, then an INSERT that
                    // runs only when no row has this user_name. Either way, one row ends up
                    // linking the name to the actor.
                    QueryBuilder queryBuilder = new PostgresQueryBuilder();
                    // Update
                    queryBuilder += @"UPDATE business.""user""";
                    // Requires user.Actor to be set, and the actor id is written as a number.
                    queryBuilder += "SET actor_id=" + user.Actor.Id.ToString();
                    queryBuilder += "WHERE user_name=" + queryBuilder.FormatParam(GetIdentifier(user), false) + ";";
                    // Insert
                    queryBuilder += @"INSERT INTO  business.""user"" (user_name, actor_id)";
                    queryBuilder += @"   SELECT " + queryBuilder.FormatParam(GetIdentifier(user), false);
                    queryBuilder += @"          ," + user.Actor.Id.ToString();
                    queryBuilder += @"   WHERE NOT EXISTS";
                    // This check sees a row updated by the first statement, so the insert is
                    // skipped for users that already exist.
                    queryBuilder += @"       (SELECT 1 FROM business.""user"" WHERE user_name=" + queryBuilder.FormatParam(GetIdentifier(user), false) + ")";
                    using (DbCommand command = m_storage.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        command.CommandText = queryBuilder.CommandText;
                  
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception e)
                {
                    ml.Error("an exception occurred when trying to save user. {0}", e.Message);
                    status = m_storage.GetStatus(e);
                }
            }
            //
            return status;
        }
        /// <summary>
        /// Fetch the associated actor.
        /// </summary>
        /// <param name="user">The user for which we want to get the actor.</param>
        /// <returns>A status.</returns>
        public Status FetchActor(User user)
        {
            Status status = Status.Success;
            //
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "GetActor"))
            {
                //
                // check argument.
                if (user == null)
                {
                    ml.Error("user argument is not defined!");
                    return Status.InvalidArguments;
                }
                try
                {
                    // Exceptions from the table check or the lookup are caught below and turned
                    // into a status.
                    GetAssociatedActor(user);
                }
                catch (Exception e)
                {
                    ml.Error("an exception occurred when trying to get actor. {0}", e.Message);
                    status = m_storage.GetStatus(e);
                }
            }
            //
            return status;
        }
        #endregion


        #region   helper methods
        /// <summary>
        /// Fetch the actor associated with a user.
        /// </summary>
        /// <param name="user">Specifies the user associated with the actor.</param>
        private void GetAssociatedActor(User user)
        {
            // Check if user table exists or not
            if (IsUserTableExist())
            {
                // When business."user" does not exist, user.Actor is left unchanged.
                using (DbCommand command = m_storage.CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    QueryBuilder queryBuilder = m_storage.CreateQueryBuilder();
                    command.CommandText = string.Format(@"SELECT actor_id FROM business.""user"" WHERE user_name = {0}", queryBuilder.FormatParam(GetIdentifier(user), false));
                    // When no row matches, the call falls back to 0, and then no actor is
                    // assigned.
                    int actorId = command.ExecuteScalar().CastTo<int>(0);
                    if (actorId > 0)
                    {
                        // The actor is built from its id in the user's own context.
                        user.Actor = Singleton<ActorCreator>.Instance.Create(actorId, user.Context);
                    }
                }
            }
        }
        private bool IsUserTableExist()
        {
            bool isTableExist = false;
            using (DbCommand command = m_storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                // Looks only in the current catalog, in schema business, for a table named user.
                command.CommandText = @"SELECT true FROM information_schema.tables WHERE table_catalog = current_catalog and table_schema = 'business' " +
                                      @"and table_name = 'user'";

                // When no row comes back, the result falls back to false.
                isTableExist = command.ExecuteScalar().CastTo<bool>(false);
            }
            return isTableExist;
        }
        #endregion
        #endregion


        #region -- Properties  --
        /// <summary>
        /// Gets Logger for this class.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    // Looked up once, then cached in m_logger.
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAUser");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
