using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Represent the schema 1.4 of the base. 
    /// </summary>
    public sealed class BaseSchema_1_4 : Schema
    {
        /// <summary>
        /// Represent the name of this schema.
        /// </summary>
        public const string c_name = "base";

        private Logger m_logger;

        /// <summary>
        /// Instantiate a new instance of <see cref="BaseSchema_1_4"/>
        /// </summary>
        public BaseSchema_1_4()
            : base(c_name)
        {
            // Declares version 1.3 of the base schema as the parent of this version.
            AddParent("BaseSchema_1_3");
        }

        /// <summary>
        /// Returns the data access object that creates this schema version in the given storage.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABaseSchema_1_4(storage);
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BaseSchema_1_4");
                }
                return m_logger;
            }
        }
    }
}
