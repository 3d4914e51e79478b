using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A schema derived from <see cref="Schema" />
    /// </summary>
    public sealed class JaltetroSchema_1_19 : Schema
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        public JaltetroSchema_1_19() : base("jaltetro") { AddParent("JaltetroSchema_1_18"); }

        /// <summary>
        /// Get the corresponding data access object
        /// </summary>
        /// <param name="storage">The DB Server</param>
        /// <returns>A <see cref="DASchema" /></returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage) { return new DAJaltetroSchema_1_19(storage); }

        private Logger Log 
        {
            get 
            {
                // The logger is created on first use and then reused. This version's parent is
                // JaltetroSchema_1_18.
                if (m_logger == null) m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroSchema_1_19");
                return m_logger;
            }
        }
        private OBVATO.Utilities.Logging.Logger m_logger;
    }
}
