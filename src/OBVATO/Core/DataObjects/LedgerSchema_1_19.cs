/*
 * Declares the ledger schema step that follows LedgerSchema_1_18; it adds no Migrate override,
 * only a DALedgerSchema_1_19 data access object built over the given storage.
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
    public sealed class LedgerSchema_1_19 : Schema
    {
        /// <summary>
        /// Initializes the schema.
        /// </summary>
        public LedgerSchema_1_19()
            : base("ledger")
        { AddParent("LedgerSchema_1_18"); }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        { return new DALedgerSchema_1_19(storage); }
        Logger m_logger; 

        private Logger Log
        {
            get
            {
                // Made on first use and named from the type that declares this getter, which is
                // this class.
                if (m_logger == null)
                { m_logger = OBVATO.Utilities.Logging.Logger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.FullName); }
                return m_logger;
            }
        }
    }
}
