/*
 * Defines the 1.15 step of the JEContentieux case-data schema chain, built on 1.14. Its create
 * query appends the 1.15 script from the shared JE schema resource. The constructors pass the
 * version down the chain, and a logger is created lazily.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The 1.16 step derives from this class and overrides the create query again.
    /// </summary>
    internal class DAData_JEContentieux_Schema_1_15 : DAData_JEContentieux_Schema_1_14
    {
        //---------------------------------------------
        // private members
        //---------------------------------------------
        private Logger m_logger;

        // ---------------------------------------------
        // construtor
        //---------------------------------------------
        #region public DAData_JEContentieux_Schema_1_15(DbStorage storage)
        public DAData_JEContentieux_Schema_1_15(DbStorage storage)
            : this( new Version( 1, 15), storage)
            {
            }
        #endregion

        #region public DAData_JEContentieux_Schema_1_15( Version version, DbStorage storage)
        /// <summary>
        /// Passes the version and storage to the 1.14 step. Subclasses reach the base through this
        /// constructor with their own version number.
        /// </summary>
        public DAData_JEContentieux_Schema_1_15( Version version, DbStorage storage)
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
            // The script comes from the general JE resource class, not a JEContentieux-specific
            // one. Nothing from the 1.14 override is included.
            return Storage.CreateQueryBuilder() + DataAccess.Schema.Data.JE.Data_JE_SchemaRes_1_15.data;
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
                // The first access creates the logger under this class's name and caches it for
                // later reads.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_15");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
