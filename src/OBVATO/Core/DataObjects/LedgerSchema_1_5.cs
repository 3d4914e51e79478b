/*
 * Ledger schema version following LedgerSchema_1_4. Once the schema has been created, it sets the
 * mode column of the subledger transaction table in the indexed data schema from 0 to 1.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class LedgerSchema_1_5 : Schema
    {
        Logger m_logger;

        public LedgerSchema_1_5()
            : base("ledger")
        {
            // References
            AddParent("LedgerSchema_1_4");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DALedgerSchema_1_5(storage);
        }

        internal override Status AfterSchemaCreated(DbStorage storage, IJCProgress progress)
        {
            // When the table does not exist, the step does nothing and still returns Success.
            if (storage.IsTableExist( $"{C.indexed_data}.{C.subledger_transaction}" ))
            {
                using (var cmd = storage.CreateCommand())
                {
                    // Only rows with mode 0 are changed, so running the statement again has no
                    // further effect. The affected-row count is ignored.
                    cmd.CommandText = $"UPDATE {C.indexed_data}.{C.subledger_transaction} SET {C.mode} = 1 WHERE {C.mode} = 0;";
                    cmd.ExecuteNonQuery();
                }
            }

            // Success is returned whenever the method completes; an exception from the command is
            // not caught here.
            return Status.Success;
        }

        #region Properties
        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.LedgerSchema_1_5")); }
        }
        #endregion
    }
}
