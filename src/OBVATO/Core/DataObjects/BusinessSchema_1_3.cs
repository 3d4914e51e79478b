using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Represent the schema 1.3 of the business.
    /// </summary>
    public sealed class BusinessSchema_1_3 : Schema
    {
        /// <summary>
        /// Represent the name of this schema.
        /// </summary>
        public const string c_name = "business";

        private Logger m_logger;

        /// <summary>
        /// Instantiate a new instance of <see cref="BusinessSchema_1_3"/>
        /// </summary>
        public BusinessSchema_1_3()
            : base(c_name)
        {
            // Declares version 1.2 of the business schema as the parent of this version.
            AddParent("BusinessSchema_1_2");


        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_3(storage);
        }

        /// <summary>
        /// After the schema creation in database, execute extra creation step if needed.
        /// </summary>
        /// <returns>The status of this execution. </returns>
        internal override Status AfterSchemaCreated(DbStorage storage, IJCProgress progress)
        {
            // Adds no extra step of its own and returns the base status unchanged.
            return base.AfterSchemaCreated(storage, progress);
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema_1_3");
                }
                return m_logger;
            }
        }
    }
}
