/*
 * Defines version 1.1 of the Audit schema with the shared name "Audit", records AuditSchema_1_0 as
 * its parent, and returns the matching data-access object for a storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Services;

namespace OBVATO.Core.DataObjects
{
    public sealed class AuditSchema_1_1 : Schema
    {
        #region Constants

        public const string c_name = "Audit";

        #endregion

        #region Constructors
        public AuditSchema_1_1() : base(c_name)          
        {
            // The parent is recorded by class name through nameof, so renaming AuditSchema_1_0
            // keeps this link in step at compile time.
            this.AddParent(nameof(AuditSchema_1_0));
        }

        #endregion

        #region Override members

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAAuditSchema_1_1(storage);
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.AuditSchema_1_1");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
