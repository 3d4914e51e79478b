using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Represent the schema 1.0 of the corporate.
    /// </summary>
    public sealed class CorporateSchema_1_0 : Schema
    {
        /// <summary>
        /// Represent the name of this schema.
        /// </summary>
        public const string c_name = "corporate";

        private Logger m_logger;

        /// <summary>
        /// Instantiate a new instance of <see cref="CorporateSchema_1_0"/>
        /// </summary>
        public CorporateSchema_1_0()
            : base(c_name)
        {
			
			// Registers business schema 1.2 as a dependency rather than a parent; this version
			// declares no parent.
			AddDependency("BusinessSchema_1_2");
        }

        /// <summary>
        /// Returns the data access object for corporate schema 1.0.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACorporateSchema_1_0(storage);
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BaseSchema_1_0");
                }
                return m_logger;
            }
        }
    }
}
