/*
 * Matter schema version 1.8 appends its tables script and adds four matter columns: state and type
 * classification ids, a pricing mode system id and a fixed price amount.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAMatterSchema_1_8 : DAMatterSchema_1_7
    {
        /// <summary>
        /// Fixes the version at 1.8.
        /// </summary>
        public DAMatterSchema_1_8(DbStorage storage) : this(storage, new Version(1, 8))
        {

        }

        public DAMatterSchema_1_8(DbStorage storage, Version version) : base(storage, version)
        {

        }

        /// <summary>
        /// Holds only the 1.8 tables resource.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery() => Storage.CreateQueryBuilder() + MatterSchemaRes_1_8.tables;

        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            // The chain runs down to 1.0 first, so these four are mapped after the 1.7 column.
            base.BuildMatterMapping(mapper);

            mapper.AddMapping(MatterAttributes.MatterStateClassificationId, "matter_state_classification_id");
            mapper.AddMapping(MatterAttributes.MatterTypeClassificationId, "matter_type_classification_id");
            mapper.AddMapping(MatterAttributes.PricingModeSystemId, "pricing_mode_system_id");
            mapper.AddMapping(MatterAttributes.FixedPriceAmount, "fixed_price_amount");
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_8");
                }

                return m_logger;
            }
        }
        private Logger m_logger;

    }
}
