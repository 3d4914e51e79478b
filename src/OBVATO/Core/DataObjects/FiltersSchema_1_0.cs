using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A schema derived from <see cref="Schema" />
    /// </summary>
    public sealed class FiltersSchema_1_0 : Schema
    {
        /// <summary>
        /// The schema name 
        /// </summary>
        public const string c_name = "filters";

        /// <summary>
        /// Standard constructor
        /// </summary>
        public FiltersSchema_1_0() : base(c_name) { AddDependency("event_1_0"); }

        /// <summary>
        /// Get the corresponding data access object
        /// </summary>
        /// <param name="storage">The DB Server</param>
        /// <returns>A <see cref="DASchema" /></returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage) { return new DAFiltersSchema_1_0(storage); }

        private Logger Log 
        {
            get 
            {
                // The logger is created on first use and then reused. This schema is a first
                // version, so its constructor declares a dependency on "event_1_0" and no parent.
                if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.FiltersSchema_1_0");
                return m_logger;
            }
        }
        private Logger m_logger;
    }
}
