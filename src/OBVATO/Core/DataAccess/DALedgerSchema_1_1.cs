/*
 * Defines ledger schema version 1.1 on 1.0, taking its create query from the 1.1 resource text and
 * widening the trust transaction mapping by one column.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Ledger;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DALedgerSchema_1_1 : DALedgerSchema_1_0
    {
        public DALedgerSchema_1_1(DbStorage storage) : this(new Version(1, 1), storage) { }
        public DALedgerSchema_1_1(Version version, DbStorage storage) : base(version, storage)
        {
            // We only add new/modified tables here. Tables that remain unchanged in the schema are
            // added using base class schema initializers.
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + LedgerSchemaRes_1_1.tables;
        }

        /// <summary>
        /// Calls the base mapping first so every 1.0 trust transaction column stays mapped, then
        /// adds the to_self column; later versions inherit this override unless they replace it.
        /// </summary>
        protected override void BuildTrustTransactionMapping(StorageAttributesMapper mapper)
        {
            base.BuildTrustTransactionMapping(mapper);
            mapper.AddMapping(TrustTransactionAttributes.WithdrawToSelf, "to_self");
        }

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_1"));
        private Logger m_logger;
    }
}
