using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Each DataObjects schema update class has a specific version linked to that model. The increment consists
    /// of an incrementation of the revision number. 
    /// </summary>
    public sealed class IndexedDataSchema_1_19 : Schema
    {
        /// <summary>
        /// Schema name constant; it must stay equal to the base name shared by every indexed_data
        /// version.
        /// </summary>
        public const string c_name = "indexed_data";

        /// <summary>
        /// Constructor.
        /// </summary>
        public IndexedDataSchema_1_19()
            : base("indexed_data")
        {
            AddParent("IndexedDataSchema_1_18");
        }

        /// <summary>
        /// OVERRIDE -
        /// Get the Data Access instance of this schema version
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAIndexedDataSchema_1_19(storage);
        }

        /// <summary>
        /// OVERRIDE -
        /// Data migration procedures to reach this schema version
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Status returnStatus = Status.Success;

            // The method logger scopes the log entries for this migration.
            using (Log.CreateMethodLogger("Migrate"))
            {
                var context = new Context { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };

                // Repairs indexed general ledger transactions; this relies on the ledger
                // dependency added in 1.18.
                BTGL.FixIndexedGLTransactions(context, progress);
            }

            // Always returns Success, because no status comes back from the repair call.
            return returnStatus;
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_19");
                return m_logger;
            }
        }
        private Logger m_logger = null;
    }
}
