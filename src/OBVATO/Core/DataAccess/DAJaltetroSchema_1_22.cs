/*
 * Marks version 1.22 of the document schema with a create query that adds no script. No table is
 * registered and no mapping is overridden, so the tables and mappings are those of version 1.21.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAJaltetroSchema_1_22
    /// </summary>
    public class DAJaltetroSchema_1_22 : DAJaltetroSchema_1_21
    {
        /// <summary>
        /// DAJaltetroSchema_1_22
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAJaltetroSchema_1_22(DbStorage storage) : this(new Version(1, 22), storage)
        {
        }

        /// <summary>
        /// DAJaltetroSchema_1_22
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        /// <returns>DAJaltetroSchema_1_22</returns>
        public DAJaltetroSchema_1_22(Version version, DbStorage storage) : base(version, storage)
        {
        }

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // No resource script is appended and base is not called, so neither the 1.21 tables
            // script nor any other is part of this version's query.
            return this.Storage.CreateQueryBuilder();
        }

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_22"));
        private Logger m_logger;
    }
}
