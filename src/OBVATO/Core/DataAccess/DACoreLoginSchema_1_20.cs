/*
 * Defines the 1.20 step of the login schema chain. It takes everything from the 1.19 step and
 * replaces only the create script, which becomes the 1.20 resource text. The constructors pass a
 * version up the chain, and a private logger is created the first time it is read.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DACoreLoginSchema_1_20 : DACoreLoginSchema_1_19
    {
        //---------------------------------------------
        // private members
        //---------------------------------------------
        private Logger m_logger;

        //---------------------------------------------
        // constructor
        //---------------------------------------------
        #region public DACoreLoginSchema_1_20(DbStorage storage)
        public DACoreLoginSchema_1_20(DbStorage storage)
            : this(storage, new Version( 1, 20))
        {
        }
        #endregion

        #region public DACoreLoginSchema_1_20(DbStorage storage, Version version)
        /// <summary>
        /// Subclasses call this with their own version. For example, the 1.21 one-argument
        /// constructor passes version 1.21 through here, so the 1.19 base receives 1.21, not 1.20.
        /// </summary>
        public DACoreLoginSchema_1_20(DbStorage storage, Version version)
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
            // Starts a new builder and appends the 1.20 data script. The inherited create script
            // is not called, so it is not part of the result.
            return Storage.CreateQueryBuilder() + DataAccess.Schema.CoreLogin.CoreLoginSchemaRes_1_20.data;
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
                // The logger is fetched once, by this class's full name, and cached in m_logger.
                // Later reads reuse it.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_20");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
