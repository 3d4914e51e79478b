/*
 * Defines the 1.17 step of the JEContentieux case-data schema chain. Its create query is an empty
 * builder, like 1.16, so it contributes no script. The constructors forward a version down the
 * chain, and a logger is created lazily.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The 1.18 step derives from this one and brings a script back for its own create query.
    /// </summary>
    internal class DAData_JEContentieux_Schema_1_17 : DAData_JEContentieux_Schema_1_16
    {
        //---------------------------------------------
        // private members
        //---------------------------------------------
        private Logger m_logger;

        // ---------------------------------------------
        // construtor
        //---------------------------------------------
        #region public DAData_JEContentieux_Schema_1_17(DbStorage storage)
        public DAData_JEContentieux_Schema_1_17(DbStorage storage)
            : this( new Version( 1, 17), storage)
        {
        }
        #endregion

        #region public DAData_JEContentieux_Schema_1_17( Version version, DbStorage storage)
        /// <summary>
        /// Passes the version to the 1.16 step. The 1.18 step calls this with version 1.18.
        /// </summary>
        public DAData_JEContentieux_Schema_1_17( Version version, DbStorage storage)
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
            // An empty builder again. Without this override, a 1.17 instance would fall back to
            // the 1.16 override, which is also empty.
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
                // The first read fetches the logger under this class's name. Later reads return
                // the cached instance.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_17");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
