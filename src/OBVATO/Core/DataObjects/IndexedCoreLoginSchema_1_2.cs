using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A schema derived from <see cref="Schema" />
    /// </summary>
    public sealed class IndexedCoreLoginSchema_1_2 : Schema
    {
        /// <summary>
        /// The schema name 
        /// </summary>
        /// <remarks>Also used in <see cref="Enums.EnumSchemas" /></remarks>
        public const string c_name = "CoreLoginIndexed";

        /// <summary>
        /// Standard constructor
        /// </summary>
        public IndexedCoreLoginSchema_1_2() : base(c_name) { AddParent("IndexedCoreLoginSchema_1_1"); }

        /// <summary>
        /// Get the corresponding data access object
        /// </summary>
        /// <param name="storage">The DB Server</param>
        /// <returns>A <see cref="DASchema" /></returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage) { return new DAIndexedCoreLoginSchema_1_2(storage); }

        private Logger Log 
        {
            get 
            {
                // The logger is created on first use and then reused. This version's parent is
                // IndexedCoreLoginSchema_1_1.
                if (m_logger == null) m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.IndexedCoreLoginSchema_1_2");
                return m_logger;
            }
        }
        private OBVATO.Utilities.Logging.Logger m_logger;
    }
}
