/*
 * Marks version 1.18 of the document schema without adding any table, mapping or create script. It
 * only supplies its version number and a create query with nothing added, on top of version 1.17.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAJaltetroSchema_1_18
    /// </summary>
    public class DAJaltetroSchema_1_18 : DAJaltetroSchema_1_17
    {
        /// <summary>
        /// DAJaltetroSchema_1_18
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAJaltetroSchema_1_18(DbStorage storage) : this(new Version(1, 18), storage)
        {
        }

        /// <summary>
        /// DAJaltetroSchema_1_18
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        /// <returns>DAJaltetroSchema_1_18</returns>
        public DAJaltetroSchema_1_18(Version version, DbStorage storage) : base(version, storage)
        {
        }

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // No resource script is appended, and base is not called, so the 1.17 scripts are not
            // repeated and this version adds nothing of its own to the query.
            return this.Storage.CreateQueryBuilder();
        }

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_18"));
        private Logger m_logger;
    }
}
