/*
 * Defines schema version 1.18, which introduces the subledger transaction table. The constructor
 * registers that entity under indexed_data.subledger_transaction with its own mapping builder,
 * after the base constructors have registered the older tables. Only the table creation query is
 * overridden; the empty index queries come from 1.17. The new mapping starts from nothing and
 * lists the id, the two search attributes and the transaction columns.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DataAccess IndexedData schema version 1.18 
    /// </summary>
    internal class DAIndexedDataSchema_1_18 : DAIndexedDataSchema_1_17
    {
        #region ctor
        public DAIndexedDataSchema_1_18(DbStorage storage) :
           this(new Version(1, 18), storage)
        {
        }

        /// <summary>
        /// The base constructor runs first, so by the time this body executes, the planning and
        /// matter actor tables from 1.7 and 1.9 are already registered.
        /// </summary>
        public DAIndexedDataSchema_1_18(Version version, DbStorage storage) :
            base(version, storage)
        {
            // The delegate binds to the virtual BuildSubLedgerTransactionMapping, so any later
            // override is what actually runs for this table.
            RegisterTable(
               IndexedDataEntity.SubLedgerTransaction, "indexed_data.subledger_transaction",
               BuildSubLedgerTransactionMapping);
        }
        #endregion ctor

        #region Logger
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_18");
                return m_logger;
            }
        } Logger m_logger;
        #endregion Logger

        #region Create queries
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() +
               IndexedDataSchemaRes_1_18.tables;
        }
        #endregion Create queries

        #region Mappings
        /// <summary>
        /// Declared virtual so later versions can override it and call base to append columns, as
        /// the other mapping methods do. It calls no base method, so the id and search columns are
        /// added here explicitly.
        /// </summary>
        protected virtual void BuildSubLedgerTransactionMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            mapper.AddMapping(StandardIndexedAttributes.SearchParts, "search_parts");
            mapper.AddMapping(StandardIndexedAttributes.SearchString, "search_string");

            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.MatterId, "matter_id");
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.ActorId, "actor_id");
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.Date, "date");
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.Number, "number");
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.Type, "type");
            // PaymentMode is stored in a column named mode.
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.PaymentMode, "mode");
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.Billing, "billing");
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.Cashing, "cashing");
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.Balance, "balance");
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.Provision, "provision");
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.ThrustDeposit, "thrust_deposit");
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.ThrustWithdrawal, "thrust_withdrawal");
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.ThrustBalance, "thrust_balance");
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.IsPaid, "is_paid");
            // Carries the matter restriction flag on the transaction row, as 1.11 does for
            // activities, matter actors and planning.
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.MatterIsRestricted, "matter_is_restricted");
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.MatterNumber, "matter_number");
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.MatterType, "matter_type");
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.ActorName, "actor_name");
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.ClassificationItemIds, "classification_item_ids");
            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.ClassificationDefIds, "classification_def_ids");
        }
        #endregion Mappings
    }
}
