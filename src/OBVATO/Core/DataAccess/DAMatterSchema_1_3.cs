/*
 * Matter schema version 1.3 appends its tables script and gives the intervenor relation table a
 * reference_number column. Other tables keep their 1.2 mappings.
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
    public class DAMatterSchema_1_3 : DAMatterSchema_1_2
    {
        /// <summary>
        /// Fixes the version at 1.3. Derived schemas pass theirs through the other constructor.
        /// </summary>
        public DAMatterSchema_1_3(DbStorage storage) : this(storage, new Version(1, 3))
        {

        }

        public DAMatterSchema_1_3(DbStorage storage, Version version) : base(storage, version)
        {

        }

        /// <summary>
        /// Contains only the 1.3 tables resource.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery() => Storage.CreateQueryBuilder() + Schema.Matter.MatterSchemaRes_1_3.tables;

        protected override void BuildIntervenorRelationMapping(StorageAttributesMapper mapper)
        {
            // The base relation columns are mapped first, then reference_number. Version 1.4 adds
            // a column of the same name to the intervenor table.
            base.BuildIntervenorRelationMapping(mapper);

            mapper.AddMapping(IntervenorRelationAttributes.ReferenceNumber, "reference_number");
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_3");
                }

                return m_logger;
            }
        }
        private Logger m_logger;
    }
}
