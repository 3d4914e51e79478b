/*
 * Indexed data schema 1.52 sits on top of 1.51. The create script comes from the 1.52 tables
 * resource, and sub-ledger transactions gain a check_number column while keeping their earlier
 * mapping.
 */
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    internal class DAIndexedDataSchema_1_52: DAIndexedDataSchema_1_51
    {
        public DAIndexedDataSchema_1_52(DbStorage storage)
            :this(new Version(1, 52), storage)
        {}

        public DAIndexedDataSchema_1_52(Version version, DbStorage storage)
            :base(version, storage)
		{
		}

        protected override QueryBuilder BuildCreateQuery()
        {
            // The base override is not called, so only the 1.52 resource goes into the new
            // builder.
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_52.tables;
        }

        protected override void BuildSubLedgerTransactionMapping(StorageAttributesMapper mapper)
        {
            // Calling the base first keeps the sub-ledger columns of 1.51 and earlier; without
            // this call, this method would map only check_number.
            base.BuildSubLedgerTransactionMapping(mapper);

            mapper.AddMapping(IndexedSubLedgerTransactionAttributes.CheckNumber, "check_number");
        }

        # region private section

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.
                              GetLogger(
                    "OBVATO.Core.DataAccess.DAIndexedDataSchema_1_52"
                    );
                }

                return m_logger;
            }
        }

        # endregion // private section

        # region private fields

        private Logger m_logger;

        # endregion // private fields
    }
}
