/*
 * Defines version 1.9 of the corporate schema over 1.8. It keeps every inherited mapping and
 * supplies only the 1.9 data fragment to its create query.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Corporate;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DACorporateSchema_1_9 : DACorporateSchema_1_8
    {
        public DACorporateSchema_1_9(DbStorage storage) : this(storage, new Version(1, 9)) { }
        public DACorporateSchema_1_9(DbStorage storage, Version version) : base(storage, version) { }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Just the 1.9 data fragment, with no table fragment; the 1.8 query is not included.
            QueryBuilder result = Storage.CreateQueryBuilder()
                                  + CorporateSchemaRes_1_9.data;
            return result;
        }

        #region -- Log --
        private Logger m_logger = null;
        /// <summary>
        /// Lazily created on first access and cached in m_logger; it is private, so each schema
        /// class keeps its own.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_9");
                }
                return m_logger;
            }
        }
        #endregion
    }

}
