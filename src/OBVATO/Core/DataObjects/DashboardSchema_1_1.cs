/*
 * Declares version 1.1 of the "dashboard" schema, exposes that name as c_name, and names
 * DashboardSchema_1_0 by class name as its parent. Its data-access object is a
 * DADashboardSchema_1_1 bound to the given storage. It adds no migration and creates its logger on
 * first use.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    public sealed class DashboardSchema_1_1 : Schema
    {
        public const string c_name = "dashboard";
        public DashboardSchema_1_1() : base(c_name)
        {
            AddParent(nameof(DashboardSchema_1_0));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DADashboardSchema_1_1(storage);
        }

        private OBVATO.Utilities.Logging.Logger m_logger;
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.DashboardSchema_1_1");
                }
                return m_logger;
            }
        }
    }
}
