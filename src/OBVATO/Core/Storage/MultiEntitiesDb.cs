using System.Diagnostics;

using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.Storage
{
    /// <summary>
    /// Describes the standalone Multi-Entities Database.
    /// </summary>
    public class MultiEntitiesDb : DatabaseDescriptor
    {
        Logger m_logger;

        /// <summary>
        /// Initializes a new instance of <see cref="MultiEntitiesDb" />
        /// using an instance name.
        /// </summary>
        /// <param name="name">Database instance name to be used.</param>
        /// <param name="checkParentAndDependencies">Will check for dependencies to this storage if set to true.</param>
        public MultiEntitiesDb(string name, bool checkParentAndDependencies = true) :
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
            // This is only a debug-build check. In release builds a null storage is not rejected.
            Debug.Assert(storage != null, "storage is not defined!");

            // Always returns true, so every storage passes this check.
            return true;
        }

        /// <summary>
        /// Builds the schemas list.
        /// </summary>
        protected override void BuildSchemasList()
        {
            // The full layout holds every schema of RemoteMultiEntitiesDb at the same versions,
            // plus the web token, import/export and multi-entities schemas. When a shared entry
            // changes version here, the remote list carries the same entry.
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
            AddSchema("WebTokenSchema_1_0");
            AddSchema("WebCacheSchema_1_0");
            AddSchema("MessageQueueSchema_1_0");
            AddSchema("ImportExportSchema_1_6");
            
            // MultiEntitiesSchema comes after every other schema in the list.
            AddSchema("MultiEntitiesSchema_1_19");
        }

        /// <summary>
        /// The logger is created on first read and reused after that.
        /// </summary>
        Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger(typeof(MultiEntitiesDb).FullName);
                return m_logger;
            }
        }
    }

}
