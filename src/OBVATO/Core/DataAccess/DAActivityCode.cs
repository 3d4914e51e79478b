/*
 * Data access for the ActivityCode entity. The constructor passes that entity tag and the storage
 * to DataAccessBase, and the only state kept here is a logger created lazily on first use.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

using Logger = OBVATO.Utilities.Logging.Logger;

namespace OBVATO.Core.DataAccess
{
    class DAActivityCode : DataAccessBase
    {
        private Logger m_logger;

        public DAActivityCode(DbStorage storage) : base(EventEntity.ActivityCode, storage)
        {
            
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAActivityCode");
                }

                return m_logger;
            }
        }
    }
}
