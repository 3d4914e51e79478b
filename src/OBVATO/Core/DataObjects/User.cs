using System;
using System.Security;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A login role of the database server: the storage connects as this user. An internal user
    /// connects with its password as given; the others with a hash of the password and the role
    /// name (DAUser.ComputePassword). The actor that stands for the user is read at login.
    /// </summary>
    public class User : Identity
    {
        private Logger m_logger;

        public User(string name, SecureString password)
            : this(null, name, password, null)
        {
        }

        public User(string name, SecureString password, Context context)
            : this(null, name, password, context)
        {
        }

        public User(string domainName, string name, SecureString password, Context context = null)
            : base(string.IsNullOrEmpty(domainName) ? null : domainName, name, context)
        {
            Password = password;
        }

        public User(uint id, string domainName, string name, SecureString password, Context context)
            : this(domainName, name, password, context)
        {
            Id = id;
        }

        /// <summary>
        /// A copy of the user bound to another context.
        /// </summary>
        public User(User user, Context context)
            : this(user.Id, user.DomainName, user.Name, user.Password, context)
        {
            IsInternal = user.IsInternal;
            CanManageUsers = user.CanManageUsers;
            Actor = user.Actor;
        }

        #region Server operations

        /// <summary>
        /// Reads the user's role (id, right to manage users) and its actor from the storage.
        /// </summary>
        public Status Login(DbStorage storage)
        {
            DAUser daUser = new DAUser(storage);
            Status status = daUser.Load(this);
            if (status != Status.Success)
                return status;

            DbStorageRef storageRef = storage.NewReference();
            try
            {
                storageRef.Open(true);
                status = daUser.FetchActor(this);
                storageRef.Close();
            }
            catch (Exception ex)
            {
                status = storageRef.Close(ex);
            }
            return status;
        }

        /// <summary>
        /// Creates the user's role with the given options, granted the role grantUser if any.
        /// </summary>
        public Status Create(string roleOptions, string grantUser = null)
        {
            return InStorage("Create", da => da.Create(this, roleOptions, grantUser));
        }

        /// <summary>
        /// Makes the role expire now and ends its sessions.
        /// </summary>
        public Status Deactivate()
        {
            return InStorage("Deactivate", da => da.Deactivate(this));
        }

        /// <summary>
        /// Drops the role.
        /// </summary>
        public Status Delete()
        {
            return InStorage("Delete", da => da.Delete(this));
        }

        private Status InStorage(string methodName, Func<DAUser, Status> access)
        {
            Status status;
            using (Log.CreateMethodLogger(methodName))
            {
                DbStorageRef storageRef = Context.Storage.NewReference();
                try
                {
                    storageRef.Open(false);
                    status = access(new DAUser(Context.Storage));
                    storageRef.Close();
                }
                catch (Exception ex)
                {
                    status = storageRef.Close(ex);
                }
            }
            return status;
        }

        #endregion

        #region Properties

        public SecureString Password { get; private set; }

        /// <summary>
        /// An internal user (the program's own login) connects with its plain password.
        /// </summary>
        public bool IsInternal { get; set; }

        /// <summary>
        /// The role may create databases and roles.
        /// </summary>
        public bool CanManageUsers { get; set; }

        /// <summary>
        /// The actor linked to the user (business."user"), if any.
        /// </summary>
        public Actor Actor { get; set; }

        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.User")); }
        }

        #endregion
    }
}
