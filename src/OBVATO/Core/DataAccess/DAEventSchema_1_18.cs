/*
 * Declares event schema version 1.18 on top of 1.17. It appends EventSchemaRes_1_18.tables to its
 * create query and maps one more activity definition column, color.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Event;

namespace OBVATO.Core.DataAccess
{

    public class DAEventSchema_1_18 : DAEventSchema_1_17
    {
        private Logger m_logger;

        public DAEventSchema_1_18(DbStorage storage)
            : this(new Version(1, 18), storage)
        {

        }

        public DAEventSchema_1_18(Version version, DbStorage storage)
            : base(version, storage)
        {

        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + EventSchemaRes_1_18.tables;
        }

        /// <summary>
        /// Mappings accumulate through the chain: base runs the 1.17 override, which itself runs
        /// 1.16's before adding code_type, so after this method both code_type and color sit on top
        /// of the 1.16 set.
        /// </summary>
        protected override void BuildActivityDefinitionMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityDefinitionMapping(mapper);
            mapper.AddMapping(ActivityDefinitionAttributes.Color, "color");
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_18");
                }
                return m_logger;
            }
        }
    }
}
