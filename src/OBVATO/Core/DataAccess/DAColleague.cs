/*
 * Data access for colleague records. It binds DataAccessBase to BusinessEntity.Colleague and the
 * given storage, and adds only a private logger.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataTransfer;
using OBVATO.Core.Filter;
using OBVATO.Core.Models;
using OBVATO.Core.Storage;
using OBVATO.Core.SQL;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DAColleague : DataAccessBase
    {
        public DAColleague(DbStorage storage)
            : base(BusinessEntity.Colleague, storage)
        {

        }

        #region Properties

        /// <summary>
        /// Built on the first read, then cached in m_logger for every later call.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAColleague");
                }
                return m_logger;
            }
        }

        private Logger m_logger;

        #endregion
    }
}
