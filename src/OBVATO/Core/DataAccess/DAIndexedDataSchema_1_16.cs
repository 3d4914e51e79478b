/*
 * Defines schema version 1.16, which adds share category and share transaction columns and their
 * indexes. The create and remove index queries each combine a fresh builder with two fragments
 * from the 1.16 resources, in matching order. The actor mapping gains legal_form. The share
 * mapping overrides extend base methods not declared in 1.6 through 1.15, and each calls base
 * before appending, so earlier columns stay mapped.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;


namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DataAccess IndexedData schema version 1.16 
    /// </summary>
    internal class DAIndexedDataSchema_1_16 : DAIndexedDataSchema_1_15
    {
        #region ctor
        public DAIndexedDataSchema_1_16(DbStorage storage) :
           this(new Version(1, 16), storage)
        {
        }

        public DAIndexedDataSchema_1_16(Version version, 
            DbStorage storage) :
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_16");
                return m_logger;
            }
        } Logger m_logger;
        #endregion Logger

        #region Build queries

        #region Create queries
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() +
                IndexedDataSchemaRes_1_16.tables;
        }

        /// <summary>
        /// Replaces the base query rather than extending it, so the 1.9 matter actor indexes
        /// carried by 1.14 are not included.
        /// </summary>
        protected override QueryBuilder BuildCreateTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder() +
                IndexedDataSchemaRes_1_16.createShareCategoryIndexes +
                IndexedDataSchemaRes_1_16.createShareTransactionIndexes;
        }
        #endregion Create queries

        #region Remove queries
        protected override QueryBuilder BuildRemoveTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder() +
                IndexedDataSchemaRes_1_16.deleteShareCategoryIndexes +
                IndexedDataSchemaRes_1_16.deleteShareTransactionIndexes;
        }

        #endregion Remove queries

        #endregion Build queries

        #region Mappings

        /// <summary>
        /// For a 1.16 instance, this runs the older actor mappings first, then the 1.11 override
        /// adds client_number and lawyer_id, so legal_form becomes the last actor column.
        /// </summary>
        protected override void BuildActorMapping(StorageAttributesMapper mapper)
        {
            base.BuildActorMapping(mapper);

            // The LegalFormId attribute is stored in a column named legal_form, with no id suffix.
            mapper.AddMapping(IndexedActorAttributes.LegalFormId, "legal_form");
        }

        protected override void BuildShareTransactionMapping(StorageAttributesMapper mapper)
        {
            base.BuildShareTransactionMapping(mapper);
            mapper.AddMapping(IndexedShareTransactionAttributes.ConsiderationPerShare, "consideration_per_share");
            mapper.AddMapping(IndexedShareTransactionAttributes.TotalAmount, "total_amount");
            mapper.AddMapping(IndexedShareTransactionAttributes.TotalAmountPaid, "total_amount_paid");
        }

        protected override void BuildShareCategoryMapping(StorageAttributesMapper mapper)
        {
            base.BuildShareCategoryMapping(mapper);
            // ValuePerShare maps to aggregate_value_per_share, so the column name differs from the
            // attribute name.
            mapper.AddMapping(IndexedShareCategoryAttributes.ValuePerShare, "aggregate_value_per_share");
            mapper.AddMapping(IndexedShareCategoryAttributes.Rights, "rights");
            mapper.AddMapping(IndexedShareCategoryAttributes.Dispositions, "dispositions");
        }

        #endregion Mappings
    }
}
