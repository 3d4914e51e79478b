/*
 * Declares event-schema version 1.7, which changes only the create query to the 1.7 table script.
 * The activity mapping it keeps is the one built up through 1.6.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_7 : DAEventSchema_1_6
    {
        #region Constructors
        public DAEventSchema_1_7(DbStorage storage) : this(new Version(1, 7), storage) { }

        public DAEventSchema_1_7(Version version, DbStorage storage) : base(version, storage) { }
        #endregion Constructors

        #region Protected methods
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + EventSchemaRes_1_7.tables;
        }
        /// <summary>
        /// Only calls base, so the activity table keeps exactly the columns mapped at 1.3, and
        /// later overrides build on that set.
        /// </summary>
        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityMapping(mapper);
        }

        #endregion Protected methods

        #region Private fields and properties
        /// <summary>
        /// Created on first access and kept in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_6");
                }
                return m_logger;
            }
        }
        #endregion Private fields and properties

        private Logger m_logger;
    }
}
