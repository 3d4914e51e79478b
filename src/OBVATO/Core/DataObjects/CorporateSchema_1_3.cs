using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Represent the schema 1.3 of the corporate.
    /// </summary>
    public sealed class CorporateSchema_1_3 : Schema
    {
        /// <summary>
        /// Represent the name of this schema.
        /// </summary>
        public const string c_name = "corporate";

        private Logger m_logger;

        /// <summary>
        /// Instantiate a new instance of <see cref="CorporateSchema_1_3"/>
        /// </summary>
        public CorporateSchema_1_3()
            : base(c_name)
        {
            // Declares corporate schema 1.2 as the parent; the class is version 1.3 despite the
            // file name.
            AddParent("CorporateSchema_1_2");
        }

        /// <summary>
        /// Returns the data access object for corporate schema 1.3.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACorporateSchema_1_3(storage);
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.CorporateSchema_1_3");
                }
                return m_logger;
            }
        }
    }
}
