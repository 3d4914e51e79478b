/*
 * Gives activity-chrono records entity-bound data access, passing the ActivityChrono entity and
 * the storage to the shared base, which supplies all query behaviour.
 */
using System.Data.Common;

using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    internal class DAActivityChrono : DataAccessBase
    {
        private Logger m_logger;
        private Logger Log
        {
            get
            {
                // Creates the logger on its first use and reuses it after that.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAActivityChrono");
                return m_logger;
            }
        }

        public DAActivityChrono(DbStorage storage) : base(EventEntity.ActivityChrono, storage) { }
    }
}
