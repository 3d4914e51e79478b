/*
 * Declares version 1.2 of the JEContentieux data schema by passing Version(1, 2) through the 1.1
 * and 1.0 constructors to DASchema. It keeps the 1.0 name and entity type, and its creation query
 * adds no script.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    class DAData_JEContentieux_Schema_1_2 : DAData_JEContentieux_Schema_1_1
    {
        /// <summary>
        /// Chain for this constructor: 1_2(version) to 1_1(version) to 1_0(version) to DASchema
        /// with c_name.
        /// </summary>
        public DAData_JEContentieux_Schema_1_2(DbStorage storage)
            : this(new Version(1, 2), storage)
        {
        }

        public DAData_JEContentieux_Schema_1_2(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        /// <summary>
        /// The override has no base call, so the 1.1 script is not included and the query stays as
        /// created.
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
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JE_Schema_1_2");
                }

                return m_logger;
            }
        }
#endregion
    }
}
