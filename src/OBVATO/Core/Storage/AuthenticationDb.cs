using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System.Diagnostics;

namespace OBVATO.Core.Storage
{
    /// <summary>
    /// Describes the authentication database.
    /// </summary>
    public class AuthenticationDb : DatabaseDescriptor
    {
        Logger m_logger;

        /// <summary>
        /// Initializes a new instance of <see cref="AuthenticationDb" />
        /// using an instance name.
        /// </summary>
        /// <param name="name">Database instance name to be used.</param>
        /// <param name="checkParentAndDependencies">Will check for dependencies to this storage if set to true.</param>
        public AuthenticationDb(string name, bool checkParentAndDependencies = true) :
                                base(name, checkParentAndDependencies)
        {
        }

        /// <summary>
        /// Determines if the assembly database meets the requirements of
        /// another <see cref="Storage.DbStorage" />.
        /// </summary>
        /// <param name="storage"><see cref="Storage.DbStorage" /> instance to be checked.</param>
        /// <returns>Returns true if the assembly installed database can perform the work required by storage.</returns>
        public override bool IsKindOf(DbStorage storage)
        {
            // This is only a debug-build check. Release builds carry on even when storage is null.
            Debug.Assert(storage != null, "storage is not defined!");

            // Any storage is accepted, so this layout never fails the requirement check.
            return true;
        }

        /// <summary>
        /// Builds the schemas list.
        /// </summary>
        protected override void BuildSchemasList()
        {
            // This is the login-only layout. Its base and core login versions (1_17 and 1_50) are
            // newer than the ones the two other layouts install.
            AddSchema("BaseSchema_1_17");
            AddSchema("CoreLoginSchema_1_50");
            AddSchema("IndexedCoreLoginSchema_1_1");
        }

        /// <summary>
        /// The logger is created on first read and reused after that.
        /// </summary>
        Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger(typeof(AuthenticationDb).FullName);
                return m_logger;
            }
        }
    }

}
