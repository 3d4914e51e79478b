/*
 * Represents a server group role by domain and name, and creates that role through DAGroup. Create
 * opens a storage reference, runs the creation with the identifier DAIdentity builds for this
 * group, and closes the reference on both the normal and the failing path. It reports the outcome
 * as a Status, inside a method logger scope.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A group role of the database server.
    /// </summary>
    public class Group : Identity
    {
        private Logger m_logger;

        public Group(string domainName, string name, Context context = null)
            : base(domainName, name, context)
        {
        }

        public Group(uint id, string domainName, string name, Context context)
            : base(domainName, name, context)
        {
            // The id is set after the base constructor, which takes only domain and name.
            Id = id;
        }

        /// <summary>
        /// Creates the group's role on the server.
        /// </summary>
        public Status Create()
        {
            Status status;
            using (Log.CreateMethodLogger("Create"))
            {
                // Closed in both branches; on an exception Close(ex) supplies the returned status,
                // so a failure inside the try comes back as a Status.
                DbStorageRef storageRef = Context.Storage.NewReference();
                try
                {
                    storageRef.Open(false);
                    status = new DAGroup(Context.Storage).Create(DAIdentity.GetIdentifier(this));
                    storageRef.Close();
                }
                catch (Exception ex)
                {
                    status = storageRef.Close(ex);
                }
            }
            return status;
        }

        private Logger Log
        {
            // The logger is fetched on first use and kept in m_logger.
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Group")); }
        }
    }
}
