/*
 * Declares event-schema version 1.4, which keeps every table and mapping of 1.3 and changes only
 * the create query.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_4 : DAEventSchema_1_3
    {
        #region Constructors
        public DAEventSchema_1_4(DbStorage storage) : this(new Version(1, 4), storage) { }

        public DAEventSchema_1_4(Version version, DbStorage storage) : base(version, storage) { }
        #endregion Constructors

        #region Protected methods
        /// <summary>
        /// Returns just a fresh builder from the storage with no script appended, and does not call
        /// base. This version therefore contributes no create statements of its own.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
        #endregion Protected methods

        #region Private fields and properties
        /// <summary>
        /// Created on first access and reused through m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_4");
                }
                return m_logger;
            }
        }
        #endregion Private fields and properties

        private Logger m_logger;
    }
}
