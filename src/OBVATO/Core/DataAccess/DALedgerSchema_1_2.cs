/*
 * Defines ledger schema version 1.2 on 1.1, taking its create query from the 1.2 resource text and
 * adding a category metadata column to the GLAccount mapping. Trust transactions keep the
 * inherited 1.1 mapping, including to_self.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Ledger;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DALedgerSchema_1_2 : DALedgerSchema_1_1
    {
        public DALedgerSchema_1_2(DbStorage storage) : this(new Version(1, 2), storage) { }
        public DALedgerSchema_1_2(Version version, DbStorage storage) : base(version, storage)
        {
            // We only add new/modified tables here. Tables that remain unchanged in the schema are
            // added using base class schema initializers.
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + LedgerSchemaRes_1_2.tables;
        }

        /// <summary>
        /// Uses the same pattern as the 1.1 trust transaction override: the base GLAccount columns
        /// are mapped first, then category_metadata is added after them.
        /// </summary>
        protected override void BuildGLAccountMapping(StorageAttributesMapper mapper)
        {
            base.BuildGLAccountMapping(mapper);
            mapper.AddMapping(GLAccountAttributes.CategoryMetaData, "category_metadata");

        }

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_2"));
        private Logger m_logger;
    }
}
