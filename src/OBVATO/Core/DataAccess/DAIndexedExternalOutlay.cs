using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Access to the indexed external outlay data, including dropping and rebuilding its secondary
    /// indexes around bulk imports.
    /// </summary>
    internal class DAIndexedExternalOutlay : DAIndexedDataBase
    {
        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedExternalOutlay");
                return m_logger;
            }
        }

        public DAIndexedExternalOutlay(DbStorage storage) : base(IndexedDataEntity.ExternalOutlay, storage) { }

        /// <summary>
        /// Delete the relevant indexes used for performance's sake. This is necessary before a massive import so that performance are OK. 
        /// </summary>
        /// <returns></returns>
        public Status DeleteIndexes()
        {
            // The drop script names each index without IF EXISTS, so running it when the indexes
            // are already gone makes the statement fail.
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += DAIndexedExternalOutlayRes.DeleteExternalOutlayIndexes;

            return ExecuteNonQuery(qb);
        }

        /// <summary>
        /// Create the relevant indexes used for performance's sake. This is called after a massive import had been done. Normal operation can use indexes (for performance's sake). 
        /// </summary>
        /// <returns></returns>
        public Status CreateIndexes()
        {
            // The create script uses plain CREATE INDEX, so it fails if the indexes still exist;
            // it is meant to pair with a preceding DeleteIndexes.
            QueryBuilder qb = Storage.CreateQueryBuilder();
            qb += DAIndexedExternalOutlayRes.CreateExternalOutlayIndexes;

            return ExecuteNonQuery(qb);
        }
    }
}
