/*
 * Defines the 1.6 step of the case-data schema chain for the JEAvocat data. It builds on the 1.5
 * step and supplies the 1.6 data script as its create query. Constructors take the version before
 * the storage, which is the reverse of the login schema classes. A private logger is created
 * lazily.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Internal, so only code in this assembly can create it. The 1.7 step derives from it.
    /// </summary>
    internal class DAData_JEAvocat_Schema_1_6 : DAData_JEAvocat_Schema_1_5
    {
        //---------------------------------------------
        // private members
        //---------------------------------------------
        private Logger m_logger;

        // ---------------------------------------------
        // construtor
        //---------------------------------------------
        #region public DAData_JEAvocat_Schema_1_6(DbStorage storage)
        public DAData_JEAvocat_Schema_1_6(DbStorage storage)
            : this( new Version( 1, 6), storage)
        {
        }
        #endregion

        #region public DAData_JEAvocat_Schema_1_6( Version version, DbStorage storage)
        /// <summary>
        /// Passes the version and storage to the 1.5 step. The 1.7 step calls this with version
        /// 1.7, so the version received here can be higher than 1.6.
        /// </summary>
        public DAData_JEAvocat_Schema_1_6( Version version, DbStorage storage)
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
            // 1.7 overrides this method, so 1.7 and later steps do not run this script again.
            return Storage.CreateQueryBuilder() + DataAccess.Schema.Data.JE.Data_JEAvocat_SchemaRes_1_6.data;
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
                // The first read fetches the logger named after this class and stores it. Later
                // reads return the stored one.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEAvocat_Schema_1_6");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
