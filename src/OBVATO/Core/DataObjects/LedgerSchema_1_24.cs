/*
 * Ledger schema step after LedgerSchema_1_23 whose Migrate only runs the base migration and
 * returns its status unchanged; its data access object is DALedgerSchema_1_24.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;


namespace OBVATO.Core.DataObjects
{
    public sealed class LedgerSchema_1_24 : Schema
    {
        public LedgerSchema_1_24()
            : base("ledger")
        {
            AddParent("LedgerSchema_1_23");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        { return new DALedgerSchema_1_24(storage); }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Status ret = base.Migrate(storage, progress);

            return ret;
        }

        Logger m_logger; 

        private Logger Log
        {
            get
            {
                // Created lazily on the first read of Log and cached in m_logger, with its name
                // given as a fixed string.
                if (m_logger == null)
                { m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.LedgerSchema_1_25"); }
                return m_logger;
            }
        }
    }
}
