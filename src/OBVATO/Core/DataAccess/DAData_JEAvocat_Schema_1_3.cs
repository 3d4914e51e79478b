/*
 * Declares version 1.3 of the JEAvocat data schema by passing Version(1, 3) through the earlier
 * versions' constructors to DASchema. It inherits the 1.0 name and entity type, and its creation
 * query adds no script.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    class DAData_JEAvocat_Schema_1_3 : DAData_JEAvocat_Schema_1_2
    {
        /// <summary>
        /// Version(1, 3) travels through the 1.2, 1.1 and 1.0 constructors unchanged before
        /// reaching DASchema.
        /// </summary>
        public DAData_JEAvocat_Schema_1_3(DbStorage storage)
            : this(new Version(1, 3), storage)
        {
        }

        public DAData_JEAvocat_Schema_1_3(Version version, DbStorage storage)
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
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEAvocat_Schema_1_3");
                }

                return m_logger;
            }
        }
#endregion
    }
}
