using OBVATO.Core.Types;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;


namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Schema to install in order to use the corporate data
    /// </summary>
    public sealed class CorporateSchema_1_15 : Schema
    {
        #region Member

        private OBVATO.Utilities.Logging.Logger m_logger;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public CorporateSchema_1_15()
            : base("corporate")
        {
            // The parent is given by class name, so CorporateSchema_1_14 is applied before this
            // step; renaming that class breaks the "corporate" chain.
            AddParent("CorporateSchema_1_14");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Get the instance of the DA object used to create Date Storage Schema
        /// </summary>
        /// <param name="storage">The DB Storage needed to created the schema content</param>
        /// <returns></returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Each version returns its own data-access worker, which must match this class's
            // version.
            return new DACorporateSchema_1_15(storage);
        }

        #endregion

        #region Private properties

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                // The logger is created on first use and then reused by this instance.
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.CorporateSchema_1_14");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
