using System.Diagnostics;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.Storage
{
    /// <summary>
    /// Describes a remote authentication oriented Multi-Entities database.
    /// </summary>
    public class RemoteMultiEntitiesDb : DatabaseDescriptor
    {
        Logger m_logger;
        /// <summary>
        /// Initializes a new instance of <see cref="RemoteMultiEntitiesDb" />
        /// using an instance name.
        /// </summary>
        /// <param name="name">Database instance name to be used.</param>
        /// <param name="checkParentAndDependencies">Will check for dependencies to this storage if set to true.</param>
        public RemoteMultiEntitiesDb(string name, bool checkParentAndDependencies = true) :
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
            // This is only a debug-build check. In release builds a null storage passes straight
            // through.
            Debug.Assert(storage != null, "storage is not defined!");

            // Always returns true, whatever storage is given.
            return true;
        }

        /// <summary>
        /// Builds the schemas list.
        /// </summary>
        protected override void BuildSchemasList()
        {
            // This matches MultiEntitiesDb entry for entry, at the same versions, except that it
            // has no WebTokenSchema, ImportExportSchema or MultiEntitiesSchema. That keeps the
            // remote layout a strict subset of the full one.
            AddSchema("BaseSchema_1_13");
            AddSchema("ListSchema_1_10");
            AddSchema("IntegritySchema_1_4");
            AddSchema("CoreLoginSchema_1_44");
            AddSchema("BusinessSchema_1_34");
            AddSchema("MatterSchema_1_17");
            AddSchema("EventSchema_1_22");
            AddSchema("IndexedCoreLoginSchema_1_1");
            AddSchema("IndexedDataSchema_1_36");
            AddSchema("ServicesSchema_1_3");
            AddSchema("WebCacheSchema_1_0");
            AddSchema("MessageQueueSchema_1_0");
        }

        /// <summary>
        /// The logger is created on first read and reused after that.
        /// </summary>
        Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger(typeof(RemoteMultiEntitiesDb).FullName);
                return m_logger;
            }
        }
    }

}
