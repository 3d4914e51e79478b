/*
 * Declares version 1.12 of the event schema on top of 1.11. Only the creation script changes: the
 * mappings, including src_trans_id from 1.11, are inherited as they are.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_12 : DAEventSchema_1_11
    {
        /// <summary>
        /// Version(1, 12) goes down through 1.11, 1.10 and 1.9, so the 1.9 table registrations
        /// still happen.
        /// </summary>
        public DAEventSchema_1_12(DbStorage storage)
            : this(new Version(1, 12), storage)
        {
        }

        public DAEventSchema_1_12(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        /// <summary>
        /// There is no base call, so only the 1.12 tables script is appended.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();

            query += EventSchemaRes_1_12.tables;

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
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_12");
                }

                return m_logger;
            }
        }
#endregion
    }
}
