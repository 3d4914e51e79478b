/*
 * Declares version 1.15 of the event schema on top of 1.14. It supplies the 1.15 tables script as
 * its creation query and adds a fixed_fee column to the activity mapping.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_15 : DAEventSchema_1_14
    {
        public DAEventSchema_1_15(DbStorage storage)
            : this(new Version(1, 15), storage)
        {
        }

        public DAEventSchema_1_15(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        /// <summary>
        /// There is no base call, so this query carries only the 1.15 script.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();

            query += EventSchemaRes_1_15.tables;

            return query;
        }

        /// <summary>
        /// The base call runs first, so the columns added by earlier versions (invoice_id,
        /// src_trans_id, state) are mapped before FixedFee is added as fixed_fee.
        /// </summary>
        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityMapping(mapper);

            mapper.AddMapping(ActivityAttributes.FixedFee, "fixed_fee");
        }

#region Logging stuff.
        private Logging.Logger m_logger;
        private Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_15");
                }

                return m_logger;
            }
        }
#endregion
    }
}
