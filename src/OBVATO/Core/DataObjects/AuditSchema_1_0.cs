/*
 * Registers the first version of the Audit schema under the name "Audit" shared by all three
 * versions and returns its data-access object for a given storage. Unlike versions 1.1 and 1.2, it
 * names no parent. The logger is created on first use of Log.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Services;

namespace OBVATO.Core.DataObjects
{
    public sealed class AuditSchema_1_0 : Schema
    {
        #region Constants

        public const string c_name = "Audit";

        #endregion

        #region Constructors
        public AuditSchema_1_0() : base(c_name)          
        {
        }

        #endregion

        #region Override members

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAAuditSchema_1_0(storage);
        }
        #endregion

        #region Private members

        private Logger m_logger;

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.AuditSchema_1_0");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
