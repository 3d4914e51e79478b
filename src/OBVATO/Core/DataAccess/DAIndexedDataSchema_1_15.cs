/*
 * Defines schema version 1.15: the 1.15 table text, empty index create and remove queries, and six
 * new activity columns, including planified_time, real_time and invoice_id. The other mappings are
 * inherited from 1.14.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DataAccess IndexedData schema version 1.15 
    /// </summary>
    internal class DAIndexedDataSchema_1_15 : DAIndexedDataSchema_1_14
    {
        #region ctor
        public DAIndexedDataSchema_1_15(DbStorage storage) :
           this(new Version(1, 15), storage)
        {
        }

        /// <summary>
        /// A single-line form of the same constructor pattern: subclasses pass their version here,
        /// and it flows up the chain.
        /// </summary>
        public DAIndexedDataSchema_1_15(Version version, DbStorage storage) :
            base(version, storage)
        {
        }
        #endregion ctor

        #region Logger
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_15");
                return m_logger;
            }
        } Logger m_logger;
        #endregion Logger

        #region Create queries

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() +
               IndexedDataSchemaRes_1_15.tables;
        }

        /// <summary>
        /// Both index overrides return empty builders, which drops the 1.9 matter actor indexes
        /// that 1.14 carried.
        /// </summary>
        protected override QueryBuilder BuildCreateTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }

        protected override QueryBuilder BuildRemoveTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }

        #endregion Create queries

        #region Mappings

        /// <summary>
        /// The base call keeps every activity column from 1.12 down. The six mappings here are
        /// appended after all_day, in the order shown.
        /// </summary>
        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityMapping(mapper);

            mapper.AddMapping(IndexedActivityAttributes.PlanifiedTime, "planified_time");
            mapper.AddMapping(IndexedActivityAttributes.RealTime, "real_time");
            mapper.AddMapping(IndexedActivityAttributes.Honoraires, "honoraires");
            mapper.AddMapping(IndexedActivityAttributes.Quantity, "quantity");
            mapper.AddMapping(IndexedActivityAttributes.Debours, "debours");
            mapper.AddMapping(IndexedActivityAttributes.InvoiceId, "invoice_id");
        }

        #endregion Mappings
    }
}
