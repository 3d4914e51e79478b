/*
 * Defines the 1.23 step of the login schema chain, built on 1.22. It replaces the create script
 * with the 1.23 data script. It inherits the restriction_timesheet mapping added in 1.22. The
 * constructors pass the version upward, and a private logger is created on first use.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DACoreLoginSchema_1_23 : DACoreLoginSchema_1_22
    {
        //---------------------------------------------
        // private members
        //---------------------------------------------
        private Logger m_logger;

        //---------------------------------------------
        // constructor
        //---------------------------------------------
        #region public DACoreLoginSchema_1_23(DbStorage storage)
        public DACoreLoginSchema_1_23(DbStorage storage)
            : this(storage, new Version( 1, 23))
        {
        }
        #endregion

        #region public DACoreLoginSchema_1_23(DbStorage storage, Version version)
        /// <summary>
        /// Forwards to the 1.22 step. The one-argument constructor passes version 1.23, and that
        /// version continues up through every earlier step.
        /// </summary>
        public DACoreLoginSchema_1_23(DbStorage storage, Version version)
            : base(storage, version)
        {
        }

        #endregion

        //---------------------------------------------
        // overriden protected members
        //---------------------------------------------
        #region override protected QueryBuilder BuildCreateQuery()
        protected override QueryBuilder BuildCreateQuery()
        {
            // A 1.23 instance returns only the 1.23 data script. The 1.22 tables script is not
            // returned.
            return Storage.CreateQueryBuilder() + DataAccess.Schema.CoreLogin.CoreLoginSchemaRes_1_23.data;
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
                // The logger is looked up by this class's name the first time Log is read, then
                // kept in m_logger.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_23");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
