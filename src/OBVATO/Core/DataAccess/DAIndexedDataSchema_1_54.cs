using System;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAIndexedDataSchema_1_54
    /// </summary>
    internal class DAIndexedDataSchema_1_54 : DAIndexedDataSchema_1_53
    {
        /// <summary>
        /// DAIndexedDataSchema_1_54
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAIndexedDataSchema_1_54(DbStorage storage) : this(new Version(1, 54), storage)
        {
        }

        /// <summary>
        /// DAIndexedDataSchema_1_54
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        /// <returns>DAIndexedDataSchema_1_54</returns>
        public DAIndexedDataSchema_1_54(Version version, DbStorage storage) : base(version, storage)
        {
        }

        #region Protected methods

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.54 table script is emitted here.
            return this.Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_54.tables;
        }

        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected override void BuildActorMapping(StorageAttributesMapper mapper)
        {
            // The actor table gets is_restricted. The client, supplier and corporation info
            // mappings below each get an actor_is_restricted column. All four overrides call the
            // base first so the earlier columns stay in place.
            base.BuildActorMapping(mapper);
            mapper.AddMapping(IndexedActorAttributes.IsRestricted, "is_restricted");
        }

        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected override void BuildClientMapping(StorageAttributesMapper mapper)
        {
            // The base call keeps the earlier client columns, and actor_is_restricted is appended
            // after them.
            base.BuildClientMapping(mapper);
            mapper.AddMapping(IndexedClientAttributes.ActorIsRestricted, "actor_is_restricted");
        }

        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected override void BuildSupplierMapping(StorageAttributesMapper mapper)
        {
            // The base call keeps the earlier supplier columns, and actor_is_restricted is
            // appended after them.
            base.BuildSupplierMapping(mapper);
            mapper.AddMapping(IndexedSupplierAttributes.ActorIsRestricted, "actor_is_restricted");
        }

        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected override void BuildCorporationInfoMapping(StorageAttributesMapper mapper)
        {
            // The base call keeps the earlier corporation info columns, and actor_is_restricted is
            // appended after them.
            base.BuildCorporationInfoMapping(mapper);
            mapper.AddMapping(IndexedCorporationInfoAttributes.ActorIsRestricted, "actor_is_restricted");
        }
        #endregion

        /// <summary>
        /// The logger is created lazily on first access and cached in m_logger.
        /// </summary>
        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_54"));
        private Logger m_logger;
    }
}
