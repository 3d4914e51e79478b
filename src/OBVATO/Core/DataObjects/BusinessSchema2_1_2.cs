/*
 * Declares a schema step named by DABusinessSchema2_1_0.c_name that registers BusinessSchema2_1_1
 * as its parent and returns a DABusinessSchema2_1_2 for the storage; it has no Migrate override.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Sql.Query;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Description of BusinessSchema2_1_2.
    /// JCV242942 DABuilder 7.5.3
    /// </summary>
    public sealed class BusinessSchema2_1_2 : Schema
    {
        #region Constructors
        /// <summary>
        /// constructor
        /// </summary>
        public BusinessSchema2_1_2()
            : base(DABusinessSchema2_1_0.c_name)
        {
            // The parent given here is the previous step, BusinessSchema2_1_1.
            AddParent("BusinessSchema2_1_1");
        }
        #endregion

        #region Base Class Overrides
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Each call creates a new data-access object bound to the storage argument.
            return new DABusinessSchema2_1_2(storage);
        }
        #endregion        

        #region Private Members - Log
        private Logger m_logger;
        private Logger Log
        {
            // The logger is built on the first read and cached in m_logger.
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema2_1_2");
                }
                return m_logger;
            }
        }
        #endregion

    }
}
