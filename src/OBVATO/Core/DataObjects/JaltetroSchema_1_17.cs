using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;
using System.Reflection;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Schema for Jaltetro; public for unit test.
    /// </summary>
    public sealed class JaltetroSchema_1_17 : Schema
    {
        /// <summary>
        /// Initializes the schema.
        /// </summary>	
        public JaltetroSchema_1_17()
            : base("jaltetro")
        { AddParent("JaltetroSchema_1_16"); }

        /// <summary>
        /// Returns the data access object for this step. The step adds no migration code of its
        /// own, and its predecessor is JaltetroSchema_1_16.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        { return new DAJaltetroSchema_1_17(storage); }
        /// <summary>
        /// Lazily creates the logger, named from the declaring type's full name.
        /// </summary>
        Logger m_logger; 

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                { m_logger = OBVATO.Utilities.Logging.Logger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.FullName); }
                return m_logger;
            }
        }
    }
}
