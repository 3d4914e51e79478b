/*
 * Matter schema version 1.9 appends its tables script and maps an is_external column on the matter
 * table.
 */
using System;
using System.CodeDom;
using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAMatterSchema_1_9 : DAMatterSchema_1_8
    {
        /// <summary>
        /// Fixes the version at 1.9.
        /// </summary>
        public DAMatterSchema_1_9(DbStorage storage) : this(storage, new Version(1, 9))
        {
        }

        public DAMatterSchema_1_9(DbStorage storage, Version version) : base(storage, version)
        {

        }

        /// <summary>
        /// Contains only the 1.9 tables resource.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery() => Storage.CreateQueryBuilder() + MatterSchemaRes_1_9.tables;

        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            // Appended after every column that the 1.0 to 1.8 overrides have mapped.
            base.BuildMatterMapping(mapper);

            mapper.AddMapping(MatterAttributes.IsExternal, "is_external");
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_9");
                }

                return m_logger;
            }
        }
        private Logger m_logger;
    }
}
