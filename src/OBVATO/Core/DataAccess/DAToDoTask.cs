using System.Data.Common;

using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    internal class DAToDoTask : DataAccessBase
    {
        private Logger m_logger;
        private Logger Log
        {
            get
            {
                // Creates the logger on its first use and reuses it after that.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DATask");
                return m_logger;
            }
        }

        public DAToDoTask(DbStorage storage) : base(EventEntity.ToDoTask, storage) { }
    }
}
