/*
 * Ledger schema 1.18 adds a table on top of 1.17. The constructor registers the PPAInfo entity
 * against ledger.ppa_info, with BuildPPAInfoMapping as its column map, and the create script is
 * taken from the 1.18 tables resource. Mappings inherited from 1.17 are left as they are.
 */
using OBVATO.Core.DataAccess.Schema.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    internal class DALedgerSchema_1_18: DALedgerSchema_1_17
    {
        public DALedgerSchema_1_18(DbStorage storage)
            : this(new Version(1, 18), storage)
        {
        }
        
        /// <summary>
        /// The base constructor runs before this body, so all tables from 1.17 and earlier are
        /// registered before ppa_info.
        /// </summary>
        public DALedgerSchema_1_18(Version version, DbStorage storage)
            : base(version, storage) 
        {
            RegisterTable(LedgerEntity.PPAInfo,  
                    "ledger.ppa_info", BuildPPAInfoMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.18 resource is appended to the fresh builder.
            return Storage.CreateQueryBuilder() + LedgerSchemaRes_1_18.tables;
        }

        /// <summary>
        /// Virtual so that a later version can extend the ppa_info map by calling this first. It
        /// maps id, then the inherited tracking columns, then the PPA fields. For PPAKind the
        /// attribute and column names differ: it maps to kind.
        /// </summary>
        protected virtual void BuildPPAInfoMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(PPAInfoAttributes.PPAKind         , "kind");
            mapper.AddMapping(PPAInfoAttributes.MatterId        , "matter_id");
            mapper.AddMapping(PPAInfoAttributes.StartDate       , "start_date");
            mapper.AddMapping(PPAInfoAttributes.EndDate         , "end_date");
            mapper.AddMapping(PPAInfoAttributes.Amount          , "amount");
            mapper.AddMapping(PPAInfoAttributes.LastDate        , "last_date");
            mapper.AddMapping(PPAInfoAttributes.LastAmount      , "last_amount");
            mapper.AddMapping(PPAInfoAttributes.NextDate        , "next_date");
            mapper.AddMapping(PPAInfoAttributes.NextAmount      , "next_amount");
            mapper.AddMapping(PPAInfoAttributes.Remark          , "remark");
            mapper.AddMapping(PPAInfoAttributes.CryptedInfo     , "crypted_info");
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
                    "OBVATO.Core.DataAccess.DALedgerSchema_1_18"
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
