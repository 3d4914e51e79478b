/*
 * Declares a schema under the C.CoreLoginIndexed name that depends on CoreLoginSchema_1_27. It
 * supplies its matching data-access worker over a given storage and overrides no migration step.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class IndexedCoreLoginSchema_1_0 : Schema
    {
        public const string c_name = C.CoreLoginIndexed;   // Schema name

        Logger m_logger;

        /// <summary>Constructor</summary>
        public IndexedCoreLoginSchema_1_0() : base(C.CoreLoginIndexed)
        {
            AddDependency("CoreLoginSchema_1_27");
        }

        /// <summary>
        /// Returns a new worker over the storage passed in, at each call.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAIndexedCoreLoginSchema_1_0(storage);
        }

        #region Properties
        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedCoreLoginSchema_1_0")); }
        }
        #endregion
    }
}
