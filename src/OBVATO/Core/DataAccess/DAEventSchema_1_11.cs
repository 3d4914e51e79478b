/*
 * Declares version 1.11 of the event schema on top of 1.10. It supplies the 1.11 tables script as
 * its creation query and adds one activity column mapping, src_trans_id, to the inherited ones.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_11 : DAEventSchema_1_10
    {
        public DAEventSchema_1_11(DbStorage storage)
            : this(new Version(1, 11), storage)
        {
        }

        public DAEventSchema_1_11(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        /// <summary>
        /// There is no base call, so the query holds only the 1.11 script.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();

            query += EventSchemaRes_1_11.tables;

            return query;
        }

        /// <summary>
        /// The base call runs first, so every earlier activity column, such as invoice_id from 1.9,
        /// stays mapped. SrcTransId is then added as the src_trans_id column.
        /// </summary>
        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityMapping(mapper);

            mapper.AddMapping(ActivityAttributes.SrcTransId, "src_trans_id");
        }

#region Logging stuff.
        private Logging.Logger m_logger;
        private Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_11");
                }

                return m_logger;
            }
        }
#endregion
    }
}
