/*
 * Matter schema version 1.4 appends its tables script and adds reference_number to the intervenor
 * mapping, as 1.3 did for intervenor relations.
 */
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Serializers;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAMatterSchema_1_4 : DAMatterSchema_1_3
    {
        /// <summary>
        /// Fixes the version at 1.4.
        /// </summary>
        public DAMatterSchema_1_4(DbStorage storage) : this(storage, new Version(1, 4))
        {

        }

        public DAMatterSchema_1_4(DbStorage storage, Version version) : base(storage, version)
        {

        }

        /// <summary>
        /// Only the 1.4 tables resource; earlier scripts are not included.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery() => Storage.CreateQueryBuilder() + Schema.Matter.MatterSchemaRes_1_4.tables;

        protected override void BuildIntervenorMapping(StorageAttributesMapper mapper)
        {
            // The base runs first, so matter_id, actor_id and adverse_party stay mapped ahead of
            // the new column.
            base.BuildIntervenorMapping(mapper);

            mapper.AddMapping(IntervenorAttributes.ReferenceNumber, "reference_number");
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_4");
                }

                return m_logger;
            }
        }
        private Logger m_logger;


    }
}
