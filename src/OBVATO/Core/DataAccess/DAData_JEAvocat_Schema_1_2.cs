/*
 * Declares version 1.2 of the JEAvocat data schema by passing Version(1, 2) down the 1.1 and 1.0
 * constructors to DASchema. The name and entity type stay those of 1.0, and its creation query
 * adds nothing.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    class DAData_JEAvocat_Schema_1_2 : DAData_JEAvocat_Schema_1_1
    {
        /// <summary>
        /// Chain for this constructor: 1_2(version) to 1_1(version) to 1_0(version) to
        /// DASchema(typeof(BusinessEntity), c_name, version, storage).
        /// </summary>
        public DAData_JEAvocat_Schema_1_2(DbStorage storage)
            : this(new Version(1, 2), storage)
        {
        }

        public DAData_JEAvocat_Schema_1_2(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        /// <summary>
        /// The override does not call the base, so no 1.0 or 1.1 script is appended here.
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
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEAvocat_Schema_1_2");
                }

                return m_logger;
            }
        }
#endregion
    }
}
