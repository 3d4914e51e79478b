/*
 * Schema version following IndexedDataSchema_1_25 under the C.indexed_data name. It only supplies
 * its data-access worker and overrides no migration step.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class IndexedDataSchema_1_26 : Schema
    {
        public const string c_name = C.indexed_data;   // Schema name

        Logger m_logger;

        /// <summary>Constructor</summary>
        public IndexedDataSchema_1_26()
            : base(C.indexed_data)
        {
            // References
            AddParent("IndexedDataSchema_1_25");
        }

        /// <summary>
        /// Returns a new worker over the given storage at each call.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAIndexedDataSchema_1_26(storage);
        }

        #region Properties
        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_26")); }
        }
        #endregion
    }
}
