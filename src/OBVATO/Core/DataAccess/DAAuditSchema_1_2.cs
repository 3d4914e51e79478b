/*
 * Defines version 1.2 of the audit schema. It registers no new tables and only changes the create
 * script, which now comes from the AuditSchemaRes_1_2 resource.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    internal class DAAuditSchema_1_2 : DAAuditSchema_1_1
    {
        public DAAuditSchema_1_2(DbStorage storage) : this(new Version(1, 2), storage)
        {
        }

        /// <summary>
        /// All three table registrations still come from the 1.1 and 1.0 constructors that run
        /// before this one.
        /// </summary>
        public DAAuditSchema_1_2(Version version, DbStorage storage) : base(version, storage)
        {
        }

        /// <summary>
        /// build the database - override this if you are creating a new dataaccess
        /// </summary>
        /// <returns></returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            return (Storage.CreateQueryBuilder() + Schema.Audit.AuditSchemaRes_1_2.tables);
        }

        #region Logging

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAAuditSchema_1_2");
                return m_logger;
            }
        }

        #endregion
    }
}
