/*
 * Declares a ledger schema step whose parent is LedgerSchema_1_22 and whose data access object is
 * a DALedgerSchema2_1_0 over the given storage; it adds no Migrate override of its own.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using Logger = OBVATO.Utilities.Logging.Logger;
using OBVATO.Utilities.Logging;


namespace OBVATO.Core.DataObjects
{
    public sealed class LedgerSchema2_1_0 : Schema
    {
        public LedgerSchema2_1_0()
            : base("ledger")
        { 
            AddParent("LedgerSchema_1_22"); 
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        { 
            return new DALedgerSchema2_1_0(storage); 
        }
        Logger m_logger; 

        private Logger Log
        {
            get
            {
                // Made on the first read of Log under a fixed name string, then reused.
                if (m_logger == null)
                { m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.LedgerSchema_2_1_0"); }
                return m_logger;
            }
        }
    }
}
