/*
 * Defines the 1.8 step of the JEAvocat case-data schema chain. It adds only constructors and a
 * private logger, so its create query comes from the 1.7 step through inheritance.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Declares no overrides. All schema behaviour comes from the 1.7 step and the steps below it.
    /// </summary>
    internal class DAData_JEAvocat_Schema_1_8 : DAData_JEAvocat_Schema_1_7
    {
        //---------------------------------------------
        // private members
        //---------------------------------------------
        private Logger m_logger;

        // ---------------------------------------------
        // construtor
        //---------------------------------------------
        #region public DAData_JEAvocat_Schema_1_8(DbStorage storage)
        public DAData_JEAvocat_Schema_1_8(DbStorage storage)
            : this( new Version( 1, 8), storage)
        {
        }
        #endregion

        #region public DAData_JEAvocat_Schema_1_8( Version version, DbStorage storage)
        /// <summary>
        /// Passes the version straight to the 1.7 step. The one-argument form supplies version 1.8.
        /// </summary>
        public DAData_JEAvocat_Schema_1_8( Version version, DbStorage storage)
            : base( version, storage)
        {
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
                // The logger is fetched once, under this class's own name, on the first read.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEAvocat_Schema_1_8");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
