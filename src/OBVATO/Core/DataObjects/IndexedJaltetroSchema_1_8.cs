using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A schema derived from <see cref="Schema" />
    /// </summary>
    public sealed class IndexedJaltetroSchema_1_8 : Schema
    {
        /// <summary>
        /// The schema name 
        /// </summary>
        /// <remarks>Also used in <see cref="Enums.EnumSchemas" /></remarks>
        public const string c_name = "JaltetroIndexed";

        /// <summary>
        /// Standard constructor
        /// </summary>
        public IndexedJaltetroSchema_1_8() : base(c_name) { AddParent("IndexedJaltetroSchema_1_7"); }

        /// <summary>
        /// Get the corresponding data access object
        /// </summary>
        /// <param name="storage">The DB Server</param>
        /// <returns>A <see cref="DASchema" /></returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage) { return new DAJaltetroIndexedSchema_1_8(storage); }


        private Logger Log 
        {
            get 
            {
                // The logger is created on first use and then reused. The name starts with
                // "JaltetroIndexed", not with this class name.
                if (m_logger == null) m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroIndexedSchema_1_8");
                return m_logger;
            }
        }
        private OBVATO.Utilities.Logging.Logger m_logger;
    }
}
