/*
 * Declares version 1.4 of the JEAvocat data schema, the deepest class in this chain. Its version
 * is passed down to DASchema through every earlier JEAvocat constructor, and its creation query
 * adds no script.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    class DAData_JEAvocat_Schema_1_4 : DAData_JEAvocat_Schema_1_3
    {
        /// <summary>
        /// Version(1, 4) passes through 1_3, 1_2, 1_1 and 1_0 before reaching DASchema with the 1.0
        /// name.
        /// </summary>
        public DAData_JEAvocat_Schema_1_4(DbStorage storage)
            : this(new Version(1, 4), storage)
        {
        }

        public DAData_JEAvocat_Schema_1_4(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        /// <summary>
        /// The override has no base call, so only what is added here would run, and nothing is
        /// added.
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
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEAvocat_Schema_1_4");
                }

                return m_logger;
            }
        }
#endregion
    }
}
