using System;
using OBVATO.Core.DataAccess.Schema.IndexedCoreLogin;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAIndexedCoreLoginSchema_1_2
    /// </summary>
    internal class DAIndexedCoreLoginSchema_1_2 : DAIndexedCoreLoginSchema_1_1
    {
        /// <summary>
        /// DAIndexedCoreLoginSchema_1_2
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAIndexedCoreLoginSchema_1_2(DbStorage storage) : this(new Version(1, 2), storage)
        {
        }

        /// <summary>
        /// DAIndexedCoreLoginSchema_1_2
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        /// <returns>DAIndexedCoreLoginSchema_1_2</returns>
        public DAIndexedCoreLoginSchema_1_2(Version version, DbStorage storage) : base(version, storage)
        {
        }

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.2 table script is emitted here.
            return this.Storage.CreateQueryBuilder() +
                IndexedCoreLoginSchemaRes_1_2.tables;
        }

        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected override void BuildUserSessionMapping(StorageAttributesMapper mapper)
        {
            // The base call keeps the earlier session columns, and ip_address is appended after
            // them.
            base.BuildUserSessionMapping(mapper);
            mapper.AddMapping(IndexedUserSessionAttributes.IpAddress, "ip_address");
        }

        /// <summary>
        /// The logger is created lazily on first access and cached in m_logger.
        /// </summary>
        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedCoreLoginSchema_1_2"));
        private Logger m_logger;
    }
}
