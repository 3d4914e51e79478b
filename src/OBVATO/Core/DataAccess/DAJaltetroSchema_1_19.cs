/*
 * Moves the document schema to version 1.19 with a create query built from that version's tables
 * script. Tables and mappings come unchanged from version 1.18 and below, since this class
 * registers none and overrides none.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAJaltetroSchema_1_19
    /// </summary>
    public class DAJaltetroSchema_1_19 : DAJaltetroSchema_1_18
    {
        /// <summary>
        /// DAJaltetroSchema_1_19
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAJaltetroSchema_1_19(DbStorage storage) : this(new Version(1, 19), storage)
        {
        }

        /// <summary>
        /// DAJaltetroSchema_1_19
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        /// <returns>DAJaltetroSchema_1_19</returns>
        public DAJaltetroSchema_1_19(Version version, DbStorage storage) : base(version, storage)
        {
        }

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Without a call to base, the query has only the 1.19 tables script added to a fresh
            // builder, not the scripts of 1.18 and earlier.
            return this.Storage.CreateQueryBuilder() + JaltetroSchemaRes_1_19.tables;
        }

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_19"));
        private Logger m_logger;
    }
}
