/*
 * Declares the "business" schema step that registers BusinessSchema_1_46 as its parent and returns
 * a DABusinessSchema_1_47 for a storage. It has no Migrate override, and its c_name constant hides
 * the inherited one with the same "business" value.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Dynamic;
using OBVATO.Core.Filter;
using OBVATO.Core.Permission;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Sql.Query;
using OBVATO.Core.Types;
using OBVATO.Core.Validation;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Description of BusinessSchema_1_47.
    /// ER9921 V7.2.0 livrable dans SDK
    ///  Migration des FormMetaData du MatterType
    /// </summary>
    public sealed class BusinessSchema_1_47 : Schema
    {
        #region Public Constants Members

        /// <summary>
        /// Name of schema.
        /// </summary>
        public new const string c_name = "business";
        #endregion

        #region Constructors
        /// <summary>
        /// constructor
        /// </summary>
        public BusinessSchema_1_47()
            : base(c_name)
        {
            // Only the previous step, BusinessSchema_1_46, is registered as the parent.
            AddParent("BusinessSchema_1_46");
        }
        #endregion

        #region Base Class Overrides
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Each call returns a new data-access instance bound to the given storage.
            return new DABusinessSchema_1_47(storage);
        }

        #endregion

        #region Private Members - Log
        private Logger m_logger;
        private Logger Log
        {
            // The logger is created on the first access and kept in m_logger.
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema_1_47");
                }
                return m_logger;
            }
        }
        #endregion

    }
}
