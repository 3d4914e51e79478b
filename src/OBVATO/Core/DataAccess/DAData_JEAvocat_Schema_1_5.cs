/*
 * Defines version 1.5 of the JEAvocat data schema over 1.4 as a step that adds no tables, mappings
 * or statements; only its version number differs from the base.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DAData_JEAvocat_Schema_1_5 : DAData_JEAvocat_Schema_1_4
    {
        #region -- Constructors --
        /// <summary>
        /// ctor
        /// </summary>
        public DAData_JEAvocat_Schema_1_5(DbStorage storage) : this(new Version(1, 5), storage) { }
        /// <summary>
        /// ctor
        /// </summary>
        public DAData_JEAvocat_Schema_1_5(Version version, DbStorage storage) : base(version, storage) { }
        #endregion

        /// <summary>
        /// This method return a query builder with table create query of the 
        /// current implementation.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            // An empty builder is returned and the 1.4 query is not reused, so this step's create
            // query contributes no statements.
            QueryBuilder result = Storage.CreateQueryBuilder();
            return result;
        }
        #region -- Log --
        private Logger m_logger = null;
        /// <summary>
        /// Created on first read and then kept in m_logger. The name passed makes log entries carry
        /// this class's full name.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEAvocat_Schema_1_5");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
