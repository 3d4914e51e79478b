/*
 * Defines the 1.7 step of the JEAvocat case-data schema chain. It changes nothing except the
 * create query, which becomes an empty builder. Versions flow through the constructors to the 1.6
 * step, and the logger is created on first use.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Case-data schema step 1.7, built on 1.6. It has no creation script of its own.
    /// </summary>
    internal class DAData_JEAvocat_Schema_1_7 : DAData_JEAvocat_Schema_1_6
    {
        //---------------------------------------------
        // private members
        //---------------------------------------------
        private Logger m_logger;

        // ---------------------------------------------
        // construtor
        //---------------------------------------------
        #region public DAData_JEAvocat_Schema_1_7(DbStorage storage)
        public DAData_JEAvocat_Schema_1_7(DbStorage storage)
            : this( new Version( 1, 7), storage)
        {
        }
        #endregion

        #region public DAData_JEAvocat_Schema_1_7( Version version, DbStorage storage)
        /// <summary>
        /// The 1.8 step chains through this constructor with version 1.8. The version then
        /// continues unchanged to the 1.6 and 1.5 steps.
        /// </summary>
        public DAData_JEAvocat_Schema_1_7( Version version, DbStorage storage)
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
            // An empty builder, so 1.6's script does not run again (1.8 inherits this).
            return Storage.CreateQueryBuilder();
        }
        #endregion

        //---------------------------------------------
        // private properties
        //---------------------------------------------
        #region private Logger Log {get;}
        private Logger Log
        {
            // Read-only, with no setter. The getter fills the field on first use.
            get
            {
                // A null field means no logger has been fetched yet. After the first read this
                // branch is skipped and the same logger object is returned each time.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEAvocat_Schema_1_7");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
