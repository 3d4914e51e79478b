/*
 * Declares indexed-data schema version 1.24. It supplies the 1.24 table script and adds a client
 * actor id to the indexed matter mapping; the activity mapping stays as 1.23 left it.
 */
using System;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    class DAIndexedDataSchema_1_24 : DAIndexedDataSchema_1_23
    {
        #region Constructors
        public DAIndexedDataSchema_1_24(DbStorage storage) : this(new Version(1, 24), storage) { }
        public DAIndexedDataSchema_1_24(Version version, DbStorage storage) : base(version, storage) { }
        #endregion Constructors

        #region Protected methods
        /// <summary>
        /// Does not call base; only the 1.24 script is combined with the fresh builder.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_24.tables;
        }
        /// <summary>
        /// Base runs first, so client_actor_id follows pricing_mode from 1.21 and the earlier
        /// matter columns.
        /// </summary>
        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            base.BuildMatterMapping(mapper);
            mapper.AddMapping(IndexedMatterAttributes.ClientActorId, "client_actor_id");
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_24");
                }
                return m_logger;
            }
        }
        #endregion Private fields and properties

        private Logger m_logger;
    }
}
