/*
 * Declares indexed-data schema version 1.21. It supplies the 1.21 table script and adds a pricing
 * mode to both the indexed matter mapping and the indexed activity mapping.
 */
using System;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    class DAIndexedDataSchema_1_21 : DAIndexedDataSchema_1_20
    {
        #region Constructors
        public DAIndexedDataSchema_1_21(DbStorage storage) : this(new Version(1, 21), storage) { }
        public DAIndexedDataSchema_1_21(Version version, DbStorage storage) : base(version, storage) { }
        #endregion Constructors

        #region Protected methods
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_21.tables;
        }
        /// <summary>
        /// Base runs first; the matter's pricing mode goes into a pricing_mode column.
        /// </summary>
        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            base.BuildMatterMapping(mapper);
            mapper.AddMapping(IndexedMatterAttributes.PricingMode, "pricing_mode");
        }
        /// <summary>
        /// Base runs first, so these columns follow the 1.20 state and tax group type columns. On
        /// the activity table the pricing mode uses the column matter_pricing_mode. The tax group
        /// type's system id is added beside the type id mapped at 1.20.
        /// </summary>
        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityMapping(mapper);
            mapper.AddMapping(IndexedActivityAttributes.PricingMode, "matter_pricing_mode");
            mapper.AddMapping(IndexedActivityAttributes.TaxGroupTypeSystemId, "tax_group_type_system_id");
        }
        #endregion Protected methods

        #region Private fields and properties
        /// <summary>
        /// Created on first access and reused.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_20");
                }
                return m_logger;
            }
        }
        #endregion Private fields and properties

        private Logger m_logger;
    }
}
