/*
 * Declares version 1.4 of the JEContentieux data schema by passing Version(1, 4) through the
 * earlier constructors to DASchema. It inherits the 1.0 name and entity type, and its creation
 * query adds no script.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    class DAData_JEContentieux_Schema_1_4 : DAData_JEContentieux_Schema_1_3
    {
        /// <summary>
        /// Version(1, 4) passes through 1_3, 1_2, 1_1 and 1_0 before reaching DASchema.
        /// </summary>
        public DAData_JEContentieux_Schema_1_4(DbStorage storage)
            : this(new Version(1, 4), storage)
        {
        }

        public DAData_JEContentieux_Schema_1_4(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        /// <summary>
        /// The override has no base call, so the query holds nothing from earlier versions.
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
