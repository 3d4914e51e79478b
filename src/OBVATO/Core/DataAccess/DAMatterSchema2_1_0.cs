using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for MatterEntity2, version 2.1.0.
	/// </summary>
	internal class DAMatterSchema2_1_0 : DASchema
	{
		/// <summary>
		/// The name constant.
		/// </summary>
		public static string c_name = "business\\matter\\2";

		/// <summary>
		/// Constructor. Set the <see cref="System.Version"/>.
		/// </summary>
		/// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
		public DAMatterSchema2_1_0(Version version, DbStorage storage) : base(typeof(MatterEntity2), c_name, version, storage)
        {
            // FeeImposition
            RegisterTable(MatterEntity2.FeeImposition, "business.fee_imposition", BuildFeeImpositionMapping);
        }

		/// <summary>
		/// Constructor. Set <see cref="System.Version"/> to 2.1.0.
		/// </summary>
        /// <param name="storage">The DbStorage.</param>
		public DAMatterSchema2_1_0(DbStorage storage) : this(new Version(1, 0), storage)
		{ }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The lazy logger is named after this schema class.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema2_1_0");
              return m_logger;
            }
        }
        private Logger m_logger;

        /// <summary>
        /// Create build query.
        /// </summary>
        /// <returns>Returns the created build query.</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Adds the table script for the schema named business\\matter\\2.
            return Storage.CreateQueryBuilder() + MatterSchemaRes2_1_0.tables;
        }

		/// <summary>
		/// Build FeeImposition AttributesMapper.
		/// </summary>
		/// <param name="mapper">The AttributesMapper to build.</param>
		protected virtual void BuildFeeImpositionMapping(StorageAttributesMapper mapper)
		{
            // Only fee_code is mapped, and subclasses can extend this through the virtual
            // override.
            mapper.AddMapping(FeeImpositionAttributes.FeeCode, "fee_code");
		}
	}
}
