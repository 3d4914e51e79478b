using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A schema derived from <see cref="Schema" />
    /// </summary>
    public sealed class EventSchema_1_30 : Schema
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        public EventSchema_1_30() : base("event")
        {
            // EventSchema_1_29 has to be in place before this version is applied.
            AddParent("EventSchema_1_29");
        }

        /// <summary>
        /// Get the corresponding data access object
        /// </summary>
        /// <param name="storage">The DB Server</param>
        /// <returns>A <see cref="DASchema" /></returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage) { return new DAEventSchema_1_30(storage); }
        private Logger Log 
        {
            get 
            {
                // The logger is created on first use and then reused. The name passed in matches
                // this class.
                if (m_logger == null) m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.EventSchema_1_30");
                return m_logger;
            }
        }
        private OBVATO.Utilities.Logging.Logger m_logger;
    }
}
