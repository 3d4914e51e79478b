/*
 * Ledger schema version following LedgerSchema_1_5 that only supplies its own data-access worker,
 * with no migration or post-creation step.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class LedgerSchema_1_6 : Schema
    {
        Logger m_logger;

        public LedgerSchema_1_6()
            : base("ledger")
        {
            // References
            AddParent("LedgerSchema_1_5");
        }

        /// <summary>
        /// A new worker over the given storage at each call.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DALedgerSchema_1_6(storage);
        }

        #region Properties
        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.LedgerSchema_1_6")); }
        }
        #endregion
    }
}
