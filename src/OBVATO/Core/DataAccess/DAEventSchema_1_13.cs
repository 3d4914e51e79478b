/*
 * Declares version 1.13 of the event schema on top of 1.12. It supplies the 1.13 tables script as
 * its creation query and maps the activity state attribute to the state column.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_13 : DAEventSchema_1_12
    {
        public DAEventSchema_1_13(DbStorage storage)
            : this(new Version(1, 13), storage)
        {
        }

        public DAEventSchema_1_13(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        /// <summary>
        /// There is no base call, so earlier tables scripts are not part of this query.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();

            query += EventSchemaRes_1_13.tables;

            return query;
        }

        /// <summary>
        /// Calling the base first keeps the inherited activity columns, invoice_id from 1.9 and
        /// src_trans_id from 1.11, and then ActivityStateId is added as the state column.
        /// </summary>
        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityMapping(mapper);

            mapper.AddMapping(ActivityAttributes.ActivityStateId, "state");
        }
#region Logging stuff.
        private Logging.Logger m_logger;
        private Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_13");
                }

                return m_logger;
            }
        }
#endregion
    }
}
