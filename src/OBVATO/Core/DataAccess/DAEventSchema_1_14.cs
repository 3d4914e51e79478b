/*
 * Declares version 1.14 of the event schema on top of 1.13. It supplies the 1.14 tables script as
 * its creation query and adds two activity definition columns to those mapped before.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_14 : DAEventSchema_1_13
    {
        public DAEventSchema_1_14(DbStorage storage)
            : this(new Version(1, 14), storage)
        {
        }

        public DAEventSchema_1_14(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        /// <summary>
        /// There is no base call, so only the 1.14 script is appended.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();

            query += EventSchemaRes_1_14.tables;

            return query;
        }

        /// <summary>
        /// The base call brings in 1.9's gl_account_id, tax_group_type_id and default_minimum_time,
        /// along with any earlier definition columns. The two new flags then map to
        /// sync_with_client_mail and filter_visible.
        /// </summary>
        protected override void BuildActivityDefinitionMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityDefinitionMapping(mapper);
            mapper.AddMapping(ActivityDefinitionAttributes.CanBeSyncWithClientMail, "sync_with_client_mail");
            mapper.AddMapping(ActivityDefinitionAttributes.AppearOnFilterList, "filter_visible");
        }
#region Logging stuff.
        private Logging.Logger m_logger;
        private Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_14");
                }

                return m_logger;
            }
        }
#endregion
    }
}
