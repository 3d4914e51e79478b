/*
 * Extends indexed-data schema version 1.2 to version 1.3. The create query carries only the 1.3
 * table script, and the actor mapping keeps every column its base maps and adds one for the minute
 * book id. All other tables and mappings are inherited from 1.2 unchanged.
 */
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.IndexedData;
using OBVATO.Core.Processors;
using OBVATO.Core.Processors.System;
using OBVATO.Core.Serializers;
using OBVATO.Core.Storage;
using OBVATO.Core.Wrappers;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace OBVATO.Core.DataAccess
{
    internal class DAIndexedDataSchema_1_3 : DAIndexedDataSchema_1_2
    {
        /// <summary>
        /// Fixes the version at 1.3. Derived schemas call the two-argument constructor so that
        /// their own version reaches the base schema instead.
        /// </summary>
        public DAIndexedDataSchema_1_3(DbStorage storage) : this(new Version(1, 3), storage)
        {
        }

        public DAIndexedDataSchema_1_3(Version version, DbStorage storage) : base(version, storage)
        {

        }

        /// <summary>
        /// Does not call the base query, so the builder from Storage holds only the 1.3 tables
        /// resource.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery() => Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_3.tables;

        protected override void BuildActorMapping(StorageAttributesMapper mapper)
        {
            // The base runs first so the actor table keeps every column mapped by earlier
            // versions, and has_minute_book is added after them.
            base.BuildActorMapping(mapper);
            mapper.AddMapping(IndexedActorAttributes.MinuteBookId, "has_minute_book");
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_3");
                }

                return m_logger;
            }
        }
        private Logger m_logger;

        
    }
}
