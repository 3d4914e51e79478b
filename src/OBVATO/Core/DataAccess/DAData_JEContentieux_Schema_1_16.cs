/*
 * Defines the 1.16 step of the JEContentieux case-data schema chain. It adds no script of its own,
 * so its create query is an empty builder. It otherwise inherits from 1.15, has chained
 * constructors, and creates its logger lazily.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Derived by the 1.17 step, which also returns an empty create query.
    /// </summary>
    internal class DAData_JEContentieux_Schema_1_16 : DAData_JEContentieux_Schema_1_15
    {
        //---------------------------------------------
        // private members
        //---------------------------------------------
        private Logger m_logger;

        // ---------------------------------------------
        // construtor
        //---------------------------------------------
        #region public DAData_JEContentieux_Schema_1_16(DbStorage storage)
        public DAData_JEContentieux_Schema_1_16(DbStorage storage)
            : this( new Version( 1, 16), storage)
        {
        }
        #endregion

        #region public DAData_JEContentieux_Schema_1_16( Version version, DbStorage storage)
        /// <summary>
        /// Forwards to the 1.15 step. The 1.17 step calls this constructor with version 1.17.
        /// </summary>
        public DAData_JEContentieux_Schema_1_16( Version version, DbStorage storage)
            : base( version, storage)
        {
        }
        #endregion
        
        //---------------------------------------------
        // overriden protected methods
        //---------------------------------------------
        #region override protected QueryBuilder BuildCreateQuery()
        protected override QueryBuilder BuildCreateQuery()
        {
            // Returns a builder with nothing appended. This replaces the 1.15 override, so a 1.16
            // instance does not produce the 1.15 script.
            return Storage.CreateQueryBuilder();
        }
        #endregion

        //---------------------------------------------
        // private properties
        //---------------------------------------------
        #region private Logger Log {get;}
        private Logger Log
        {
            get
            {
                // The logger is created on the first read of Log and reused after that.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_16");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
