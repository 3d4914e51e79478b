/*
 * Declares event schema version 1.17 on top of 1.16. Its create query appends
 * EventSchemaRes_1_17.tables, and it adds a code_type column to the activity definition mapping.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Event;

namespace OBVATO.Core.DataAccess
{

    public class DAEventSchema_1_17 : DAEventSchema_1_16
    {
        private Logger m_logger;

        public DAEventSchema_1_17(DbStorage storage)
            : this(new Version(1, 17), storage)
        {

        }

        public DAEventSchema_1_17(Version version, DbStorage storage)
            : base(version, storage)
        {

        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + EventSchemaRes_1_17.tables;
        }

        /// <summary>
        /// The base mapping runs first so that the columns mapped by 1.16 and earlier stay in
        /// place, and then CodeType is mapped to code_type. Without the base call, this would be
        /// the only column mapped.
        /// </summary>
        protected override void BuildActivityDefinitionMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityDefinitionMapping(mapper);
            mapper.AddMapping(ActivityDefinitionAttributes.CodeType, "code_type");
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_17");
                }
                return m_logger;
            }
        }
    }
}
