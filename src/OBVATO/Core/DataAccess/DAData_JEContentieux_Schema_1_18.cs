/*
 * Defines the 1.18 step of the JEContentieux case-data schema chain, built on 1.17. Its create
 * query holds the 1.18 script from the shared JE schema resource, ending the two empty steps
 * before it. The constructors forward the version, and a logger is created lazily.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DAData_JEContentieux_Schema_1_18 : DAData_JEContentieux_Schema_1_17
    {
        //---------------------------------------------
        // private members
        //---------------------------------------------
        private Logger m_logger;

        // ---------------------------------------------
        // construtor
        //---------------------------------------------
        #region public DAData_JEContentieux_Schema_1_18(DbStorage storage)
        public DAData_JEContentieux_Schema_1_18(DbStorage storage)
            : this( new Version( 1, 18), storage)
        {
        }
        #endregion

        #region public DAData_JEContentieux_Schema_1_18( Version version, DbStorage storage)
        /// <summary>
        /// Forwards to the 1.17 step. The one-argument constructor supplies version 1.18.
        /// </summary>
        public DAData_JEContentieux_Schema_1_18( Version version, DbStorage storage)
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
            // Only the 1.18 data script is returned. The empty builder inherited from 1.17 is
            // replaced.
            return Storage.CreateQueryBuilder() + DataAccess.Schema.Data.JE.Data_JE_SchemaRes_1_18.data;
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
                // The logger is fetched by this class's name on first access and kept for reuse.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_18");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
