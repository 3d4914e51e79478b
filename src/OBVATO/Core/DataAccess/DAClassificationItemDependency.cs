/*
 * Data access for classification item dependency records. The constructor binds the shared
 * DataAccessBase to the ListEntity.ClassificationItemDependency entity and the given storage, and
 * the class itself adds only a private logger.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataTransfer;
using OBVATO.Core.Storage;
using OBVATO.Core.SQL;
using OBVATO.Core.Filter;
using OBVATO.Core.Models;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DAClassificationItemDependency : DataAccessBase
    {
        #region Fields

        #endregion

        #region Constructors
        public DAClassificationItemDependency(DbStorage storage)
            : base(ListEntity.ClassificationItemDependency, storage)
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Creates the logger on the first read and keeps it in m_logger, so every later read
        /// returns that same instance.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAClassificationItemDependency");
                }
                return m_logger;
            }
        }

        private Logger m_logger;

        #endregion
    }
}
