using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Represent the schema 1.1 of the corporate.
    /// </summary>
    public sealed class CorporateSchema_1_1 : Schema
    {
        /// <summary>
        /// Represent the name of this schema.
        /// </summary>
        public const string c_name = "corporate";

        private Logger m_logger;

        /// <summary>
        /// Instantiate a new instance of <see cref="CorporateSchema_1_1"/>
        /// </summary>
        public CorporateSchema_1_1()
            : base(c_name)
        {
            // Declares corporate schema 1.0 as the parent of this version.
            AddParent("CorporateSchema_1_0");
        }

        /// <summary>
        /// Returns the data access object for corporate schema 1.1.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACorporateSchema_1_1(storage);
        }
        /// <summary>
        /// Gets the logger instance to be used for logging purpose.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BaseSchema_1_1");
                }
                return m_logger;
            }
        }
    }
}
