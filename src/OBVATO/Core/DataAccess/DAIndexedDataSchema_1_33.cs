/*
 * Defines indexed-data schema version 1.33 over 1.32 and brings an info-bureau reference into four
 * mappings. The matter mapping gains infobureau_id, while the activity, planning and sub-ledger
 * transaction mappings each gain the same pair of matter-prefixed columns for the id and the
 * identifiant. Each override calls its base first, so the new columns are appended after all
 * earlier ones. The create query is only the 1.33 tables resource text.
 */
#region Using Directives

using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Utilities.Exceptions;
using OBVATO.Utilities.Logging;
using System;

#endregion

namespace OBVATO.Core.DataAccess
{

    internal class DAIndexedDataSchema_1_33 : DAIndexedDataSchema_1_32
    {
        #region Constructor

        public DAIndexedDataSchema_1_33(DbStorage storage)
            : this(new Version(1, 33), storage)
        {
        }

        public DAIndexedDataSchema_1_33(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        #endregion

        #region DAIndexedDataSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_33.tables;
        }

        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            base.BuildMatterMapping(mapper);
            // On the matter table itself the column carries no matter_ prefix.
            mapper.AddMapping(
                IndexedMatterAttributes.InfoBureauId,
                "infobureau_id"
                );
        }

        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityMapping(mapper);
            // Activity rows hold the info-bureau id under a matter_ prefix, unlike the matter
            // mapping above; the column name must match the database exactly as spelled here.
            mapper.AddMapping(
                IndexedActivityAttributes.InfoBureauId,
                "matter_infobureau_id"
                );
            mapper.AddMapping(
                IndexedActivityAttributes.InfoBureauIdentifiant,
                "matter_infobureau_idendifiant"
                );
        }

        protected override void BuildPlanningMapping(StorageAttributesMapper mapper)
        {
            base.BuildPlanningMapping(mapper);
            // Same two column names as the activity mapping, bound here to the planning
            // attributes.
            mapper.AddMapping(
                IndexedPlanningAttributes.InfoBureauId,
                "matter_infobureau_id"
                );
            mapper.AddMapping(
                IndexedPlanningAttributes.InfoBureauIdentifiant,
                "matter_infobureau_idendifiant"
                );
        }

        protected override void BuildSubLedgerTransactionMapping(StorageAttributesMapper mapper)
        {
            base.BuildSubLedgerTransactionMapping(mapper);
            // Same pair again, this time for the sub-ledger transaction attributes.
            mapper.AddMapping(
                IndexedSubLedgerTransactionAttributes.InfoBureauId,
                "matter_infobureau_id"
                );
            mapper.AddMapping(
                IndexedSubLedgerTransactionAttributes.InfoBureauIdentifiant,
                "matter_infobureau_idendifiant"
                );
        }

        #endregion

        #region class private members

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_33");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
