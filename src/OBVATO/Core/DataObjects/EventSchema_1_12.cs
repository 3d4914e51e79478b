using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Each DataObjects schema update class has a specific version linked to that model. The increment consists
    /// of an incrementation of the revision number. 
    /// </summary>
    public sealed class EventSchema_1_12 : Schema
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public EventSchema_1_12()
            : base("event")
        {
            // Schema step with no data migration; it only chains to 1.11 and supplies its
            // data-access layer.
            AddParent("EventSchema_1_11");
        }

        /// <summary>
        /// OVERRIDE -
        /// Get the Data Access instance of this schema version
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // The data-access class carries the structural changes for this version.
            return new DAEventSchema_1_12(storage);
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.EventSchema_1_12");
                return m_logger;
            }
        }
        private Logger m_logger = null;
    }
}
