/*
 * Declares version 1.8 of the JEContentieux data schema on top of 1.7. It passes Version(1, 8)
 * down the constructor chain, and its creation query is the single 1.8 data script.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    class DAData_JEContentieux_Schema_1_8 : DAData_JEContentieux_Schema_1_7
    {
        /// <summary>
        /// Version(1, 8) passes through the 1.7 and earlier constructors to DASchema with the 1.0
        /// name.
        /// </summary>
        public DAData_JEContentieux_Schema_1_8(DbStorage storage)
            : this(new Version(1, 8), storage)
        {
        }

        public DAData_JEContentieux_Schema_1_8(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        /// <summary>
        /// There is no base call, so only the 1.8 script is in this query and the 1.7 script is
        /// not.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();

            query += Data_JE_SchemaRes_1_8.data;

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
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_8");
                }

                return m_logger;
            }
        }
#endregion
    }
}
