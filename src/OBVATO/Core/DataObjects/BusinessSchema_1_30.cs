using OBVATO.Core.Types;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;


namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Schema to install in order to use the business data
    /// </summary>
    public sealed class BusinessSchema_1_30 : Schema
    {
        #region Constant

        /// <summary>
        /// The schema name: business
        /// </summary>
        public const string c_name = "business";

        #endregion

        #region Member

        private OBVATO.Utilities.Logging.Logger m_logger;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public BusinessSchema_1_30()
            : base("business")
        {
            // The parent is given by class name, so BusinessSchema_1_29 is applied before this
            // step; renaming or removing that class breaks the upgrade chain for "business".
            AddParent("BusinessSchema_1_29");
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
            // Each version returns its own data-access worker, and the worker's version must match
            // this class or the changes of another step would run here.
            return new DABusinessSchema_1_30(storage);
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
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema_1_30");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
