/*
 * Declares version 1.16 of the "corporate" schema. The constructor names the schema and chains it
 * to CorporateSchema_1_15 as its parent. GetDataAccessInstance returns the matching
 * DACorporateSchema_1_16 built on the given storage. A lazily created logger is kept for the
 * class.
 */
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Data;

using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    public sealed class CorporateSchema_1_16 : Schema
    {
        #region Constructors ***************************************************

        public CorporateSchema_1_16() : base ( "corporate" )
        {
            this.AddParent ( "CorporateSchema_1_15" );
        }

        #endregion

        #region Overridden methods *********************************************
        
        // This method is used to create an instance of the corresponding
        // DACorporateSchema type. Each version MUST define it.
        internal override DASchema GetDataAccessInstance ( DbStorage storage )
        {
            return new DACorporateSchema_1_16 ( storage );
        }

        #endregion

        #region Logging
        private OBVATO.Utilities.Logging.Logger m_logger;
        /// <summary>
        /// Creates the logger on first read and reuses the one stored in m_logger after that.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.CorporateSchema_1_16");

                return m_logger;
            }
        }
        #endregion
    }
}
