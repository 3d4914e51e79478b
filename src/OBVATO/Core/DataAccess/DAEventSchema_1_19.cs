/*
 * Declares event schema version 1.19 on top of 1.18. It appends EventSchemaRes_1_19.tables to its
 * create query and adds the notify_by_email column to the activity definition mapping.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Event;

namespace OBVATO.Core.DataAccess
{

    public class DAEventSchema_1_19 : DAEventSchema_1_18
    {
        private Logger m_logger;

        public DAEventSchema_1_19(DbStorage storage)
            : this(new Version(1, 19), storage)
        {

        }

        public DAEventSchema_1_19(Version version, DbStorage storage)
            : base(version, storage)
        {

        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + EventSchemaRes_1_19.tables;
        }
        /// <summary>
        /// The base call brings in the 1.16 mappings plus code_type from 1.17 and color from 1.18,
        /// and NotifyByEmail is added last, so a 1.19 mapper holds three more columns than a 1.16
        /// one.
        /// </summary>
        protected override void BuildActivityDefinitionMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityDefinitionMapping(mapper);
            mapper.AddMapping(ActivityDefinitionAttributes.NotifyByEmail, "notify_by_email");
        }
        
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_19");
                }
                return m_logger;
            }
        }
    }
}
