/*
 * Matter schema version 1.1 adds a language column to the matter table and supplies its own tables
 * and data scripts.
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
    public class DAMatterSchema_1_1 : DAMatterSchema_1_0
    {
        /// <summary>
        /// Fixes 1.1 for direct construction. The second constructor carries a subclass's version
        /// down the chain.
        /// </summary>
        public DAMatterSchema_1_1(DbStorage storage) : this(storage, new Version(1, 1))
        {

        }

        public DAMatterSchema_1_1(DbStorage storage, Version version) : base(storage, version)
        {

        }

        /// <summary>
        /// Holds only the 1.1 scripts. The 1.0 scripts are not repeated because the base query is
        /// not called.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery() => Storage.CreateQueryBuilder() + Schema.Matter.MatterSchemaRes_1_1.tables + Schema.Matter.MatterSchemaRes_1_1.data;

        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            // Runs first so every 1.0 matter column stays mapped, and language is then appended.
            base.BuildMatterMapping(mapper);

            mapper.AddMapping(MatterAttributes.Language, "language");
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_1");
                }

                return m_logger;
            }
        }
        private Logger m_logger;

        
    }
}
