/*
 * Declares the ledger schema step that follows LedgerSchema_1_19, supplying a DALedgerSchema_1_20
 * over the given storage and no migration code of its own.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System.Reflection;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Schema for Ledger; public for unit test.
    /// </summary>
    public sealed class LedgerSchema_1_20 : Schema
    {
        /// <summary>
        /// Initializes the schema.
        /// </summary>
        public LedgerSchema_1_20()
            : base("ledger")
        {
            AddParent("LedgerSchema_1_19");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        { return new DALedgerSchema_1_20(storage); }
        Logger m_logger; 

        private Logger Log
        {
            get
            {
                // Created only on the first read of Log; it takes the full name of this class
                // through reflection on the getter.
                if (m_logger == null)
                { m_logger = OBVATO.Utilities.Logging.Logger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.FullName); }
                return m_logger;
            }
        }
    }
}
