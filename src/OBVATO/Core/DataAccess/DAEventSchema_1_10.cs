/*
 * Declares version 1.10 of the event schema on top of DAEventSchema_1_9. It inherits all of 1.9's
 * table registrations and column mappings unchanged, and its creation query is the 1.10 tables
 * script.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_10 : DAEventSchema_1_9
    {
        /// <summary>
        /// Version(1, 10) is passed down the chain, so the 1.9 constructor still registers its
        /// three extra tables.
        /// </summary>
        public DAEventSchema_1_10(DbStorage storage)
            : this(new Version(1, 10), storage)
        {
        }

        public DAEventSchema_1_10(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        /// <summary>
        /// There is no base call, so only the 1.10 script is appended and the 1.9 tables script is
        /// not.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();

            query += EventSchemaRes_1_10.tables;

            return query;
        }

#region Logging stuff.
        private Logging.Logger m_logger;
        private Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_10");
                }

                return m_logger;
            }
        }
#endregion
    }
}
