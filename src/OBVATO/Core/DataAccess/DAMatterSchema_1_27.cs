using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for MatterEntity, version 1.27.
	/// </summary>
	public class DAMatterSchema_1_27 : DAMatterSchema_1_26
    {
        /// <summary>
        /// Constructor. Set <see cref="System.Version"/> to 1.27.
        /// </summary>
        /// <param name="storage">The DbStorage.</param>
        public DAMatterSchema_1_27(DbStorage storage) : this(storage, new Version(1, 27))
        { }

        /// <summary>
        /// Constructor. Set the <see cref="System.Version"/>.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
        public DAMatterSchema_1_27(DbStorage storage, Version version) : base(storage, version)
        { }

        /// <summary>
        /// Create build query.
        /// </summary>
        /// <returns>Returns the created build query.</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Adds the 1.27 script, which has to supply reference_number for the mapping below.
            return Storage.CreateQueryBuilder() + MatterSchemaRes_1_27.tables;
        }

        /// <summary>
        /// Build ExternalMandate AttributesMapper.
        /// </summary>
        /// <param name="mapper">The AttributesMapper to build.</param>
        protected override void BuildExternalMandateMapping(StorageAttributesMapper mapper)
        {
            // The 1.26 mandate columns stay mapped, and reference_number is then appended.
            base.BuildExternalMandateMapping(mapper);
            mapper.AddMapping(ExternalMandateAttributes.ReferenceNumber, "reference_number");
        }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The lazy logger is named after this version.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_27");
              return m_logger;
            }
        }
        private Logger m_logger;
    }
}
