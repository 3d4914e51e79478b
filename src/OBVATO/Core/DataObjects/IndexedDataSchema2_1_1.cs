/*
 * Declares the next version of the schema named by DAIndexedDataSchema2_1_0.c_name, registers its
 * parent versions and supplies its data access object. Its migration step sets up a migration
 * context and returns Success.
 */
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A schema derived from <see cref="Schema" />
    /// </summary>
    public sealed class IndexedDataSchema2_1_1 : Schema
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        public IndexedDataSchema2_1_1() : base(DAIndexedDataSchema2_1_0.c_name)
        {
            // Two parents are registered: the preceding version of this line, and
            // IndexedDataSchema_1_67 of the older line.
            AddParent("IndexedDataSchema2_1_0");

            // Formerly
            AddParent("IndexedDataSchema_1_67");
        }

        /// <summary>
        /// Get the corresponding data access object
        /// </summary>
        /// <param name="storage">The DB Server</param>
        /// <returns>A <see cref="DASchema" /></returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage) { return new DAIndexedDataSchema2_1_1(storage); }

        protected override Status Migrate(DbStorage storage, OBVATO.Core.Types.IJCProgress progress)
        {
            // Create context
            Context context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            return Status.Success;
        }

        private Logger Log 
        {
            get 
            {
                // Created on first read and then cached in m_logger, under a logger name that
                // differs from the class name.
                if (m_logger == null) m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_2_1_1");
                return m_logger;
            }
        }
        private OBVATO.Utilities.Logging.Logger m_logger;
    }
}
