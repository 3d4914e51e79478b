/*
 * Gives access to the job log: Count counts every entry through JobLogCollection, and Cleanup
 * passes its keepLastX and maxId limits straight to DAJobLog.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.BusinessTools
{
    public static class BTJobLog
    {
        #region private fields
        private static Logger m_logger = null;
        #endregion

        #region public methods
        public static long Count(Context context)
        {
            var daProc = new JobLogCollection(context);
            // A null criteria applies no condition, so every job log entry is counted.
            return daProc.QueryCount(null);
        }

        public static void Cleanup(int keepLastX, int maxId, Context context)
        {
            var daProc = new DAJobLog(context.Storage);
            daProc.Cleanup(keepLastX, maxId);
        }
        #endregion

        #region private properties
        /// <summary>
        /// The logger is created on first access under the name "BTJobDef" and is then cached in
        /// m_logger.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("BTJobDef");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
