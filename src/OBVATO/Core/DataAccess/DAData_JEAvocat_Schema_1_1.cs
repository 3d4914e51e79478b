/*
 * Declares version 1.1 of the JEAvocat data schema by passing Version(1, 1) through the 1.0
 * constructor. It keeps the 1.0 name and entity type, and its creation query adds no script of its
 * own.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    class DAData_JEAvocat_Schema_1_1 : DAData_JEAvocat_Schema_1_0
    {
        /// <summary>
        /// For example, new DAData_JEAvocat_Schema_1_1(storage) reaches DASchema with Version(1, 1)
        /// and the 1.0 name.
        /// </summary>
        public DAData_JEAvocat_Schema_1_1(DbStorage storage)
            : this(new Version(1, 1), storage)
            {
            }

        public DAData_JEAvocat_Schema_1_1(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        /// <summary>
        /// There is no base call, so the 1.0 scripts are not in this query.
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
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEAvocat_Schema_1_1");
                }

                return m_logger;
            }
        }
#endregion
    }
}
