/*
 * Declares version 1.16 of the event schema on top of 1.15. It supplies the 1.16 tables script as
 * its creation query and adds a tec_date column to the activity mapping.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_16 : DAEventSchema_1_15
    {
        public DAEventSchema_1_16(DbStorage storage)
            : this(new Version(1, 16), storage)
        {
        }

        public DAEventSchema_1_16(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        /// <summary>
        /// There is no base call, so only the 1.16 tables script is appended.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();

            query += EventSchemaRes_1_16.tables;

            return query;
        }

        /// <summary>
        /// Traced through the chain, the columns this level adds come after invoice_id (1.9),
        /// src_trans_id (1.11), state (1.13) and fixed_fee (1.15), and tec_date comes last.
        /// </summary>
        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityMapping(mapper);

            mapper.AddMapping(ActivityAttributes.TecDate, "tec_date");
        }

#region Logging stuff.
        private Logging.Logger m_logger;
        private Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_16");
                }

                return m_logger;
            }
        }
#endregion
    }
}
