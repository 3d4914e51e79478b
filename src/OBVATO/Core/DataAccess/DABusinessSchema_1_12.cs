/*
 * Defines version 1.12 of the business schema over 1.11. It adds no table, mapping or script
 * content.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DABusinessSchema_1_12 : DABusinessSchema_1_11
    {
        public DABusinessSchema_1_12(DbStorage storage) : this(new Version(1, 12), storage) { }
        public DABusinessSchema_1_12(Version version, DbStorage storage) : base(version, storage) { }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Returns a fresh builder with nothing appended, and the base query is not reused, so
            // this step contributes no statements.
            QueryBuilder result = Storage.CreateQueryBuilder();
            return result;
        }

        #region -- Log --
        private Logger m_logger = null;
        /// <summary>
        /// Created lazily on first access and named after this class, so log entries carry its full
        /// name.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_12");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
