/*
 * Declares version 1.3 of the JEContentieux data schema by passing Version(1, 3) down the earlier
 * constructors to DASchema. Name and entity type come from 1.0, and its creation query adds no
 * script.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    class DAData_JEContentieux_Schema_1_3 : DAData_JEContentieux_Schema_1_2
    {
        /// <summary>
        /// Version(1, 3) passes through the 1.2, 1.1 and 1.0 constructors unchanged.
        /// </summary>
        public DAData_JEContentieux_Schema_1_3(DbStorage storage)
            : this(new Version(1, 3), storage)
        {
        }

        public DAData_JEContentieux_Schema_1_3(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        /// <summary>
        /// The override has no base call, so nothing from 1.1 or 1.0 is appended.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();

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
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JE_Schema_1_3");
                }

                return m_logger;
            }
        }
#endregion
    }
}
