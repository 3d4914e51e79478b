/*
 * Data access for the ActivityCodeMappingItem entity. It adds no overrides, so all behaviour comes
 * from DataAccessBase, which the constructor sets up with that entity tag and the storage.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

using Logger = OBVATO.Utilities.Logging.Logger;

namespace OBVATO.Core.DataAccess
{
    class DAActivityCodeMappingItem : DataAccessBase
    {
        private Logger m_logger;

        public DAActivityCodeMappingItem(DbStorage storage) : base(EventEntity.ActivityCodeMappingItem, storage)
        {

        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAActivityCodeMappingItem");
                }

                return m_logger;
            }
        }
    }
}
