using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for MatterEnity, version 1.26.
	/// </summary>
	public class DAMatterSchema_1_26 : DAMatterSchema_1_25
    {
        /// <summary>
        /// Constructor. Set <see cref="System.Version"/> to 1.26.
        /// </summary>
        /// <param name="storage">The DbStorage.</param>
        public DAMatterSchema_1_26(DbStorage storage) : this(storage, new Version(1, 26))
        { }

        /// <summary>
        /// Constructor. Set the <see cref="System.Version"/>.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
        public DAMatterSchema_1_26(DbStorage storage, Version version) : base(storage, version)
        {
            // The table is registered in the constructor so the ExternalMandate mapping exists
            // from 1.26 on. Subclasses add to it by overriding the virtual builder.
            RegisterTable(MatterEntity.ExternalMandate, "business.external_mandate", BuildExternalMandateMapping);
        }

        /// <summary>
        /// Create build query.
        /// </summary>
        /// <returns>Returns the created build query.</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // The 1.26 script is expected to create business.external_mandate to match the
            // registration above.
            return Storage.CreateQueryBuilder() + MatterSchemaRes_1_26.tables;
        }

        /// <summary>
        /// Build ExternalMandate AttributesMapper.
        /// </summary>
        /// <param name="mapper">The AttributesMapper to build.</param>
        protected virtual void BuildExternalMandateMapping(StorageAttributesMapper mapper)
        {
            // The id, tracking, lifetime and rank mappings come first, followed by the mandate's
            // own columns. Each name must match a column in the 1.26 script.
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            AddLifetimeMappings(mapper);
            mapper.AddMapping(RankAttributes.Rank, "rank");
            mapper.AddMapping(ExternalMandateAttributes.MatterId, "matter_id");
            mapper.AddMapping(ExternalMandateAttributes.SupplierId, "supplier_id");
            mapper.AddMapping(ExternalMandateAttributes.RepresentativeId, "representative_id");
            mapper.AddMapping(ExternalMandateAttributes.Description, "description");
        }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The logger is created lazily and cached.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_26");
              return m_logger;
            }
        }
        private Logger m_logger;
    }
}
