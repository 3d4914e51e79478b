using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Corporate;


namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Provides access to the database
    /// </summary>
    internal class DACorporateSchema_1_17 : DACorporateSchema_1_16
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Initializes an instance of <b>DACorporateSchema_1_17</b>
        /// </summary>
        /// <param name="storage">Reference to the driver instance</param>
        public DACorporateSchema_1_17(
            DbStorage storage
        ) : this(storage, new Version(1, 17))
        {
        }

        /// <summary>
        /// Initializes an instance of <b>DACorporateSchema_1_17</b>
        /// </summary>
        /// <param name="version">The schema version</param>
        /// <param name="storage">Reference to the driver instance</param>
        public DACorporateSchema_1_17(
            DbStorage storage,
            Version version
        ) : base(storage, version)
        {
            // Both tables are registered in the constructor, after the base constructor has run,
            // so every older registration already exists when these two are added. The mapping
            // delegates are virtual, so a later version can extend them by overriding.
            this.RegisterTable(
                CorporateEntities.CorpoActor,
                "business.corpo_actor",
                this.BuildCorpoActor
            );
            this.RegisterTable(
                CorporateEntities.LegalForm,
                "business.legal_form",
                this.BuildLegalForm
            );
        }

        /// <summary>
        /// Constructs the query to build the mapping between the corpo_actor entity
        /// and its storage table
        /// </summary>
        protected virtual void BuildCorpoActor(
            StorageAttributesMapper mapper
        )
        {
            // The id mapping comes first and the shared lifetime and tracking columns follow. Any
            // later override that calls this base method keeps that order and then appends its own
            // columns.
            mapper.AddMapping(StandardAttributes.Id, "id");
            this.AddLifetimeMappings(mapper);
            this.AddTrackingMappings(mapper);
            mapper.AddMapping(CorpoActorAttributes.CorporationId, "corporation_id");
            mapper.AddMapping(CorpoActorAttributes.ActorId, "actor_id");
            mapper.AddMapping(CorpoActorAttributes.TitleId, "title_id");
            mapper.AddMapping(CorpoActorAttributes.FunctionId, "function_id");
        }

        /// <summary>
        /// Builds the legal_form mapping
        /// </summary>
        protected virtual void BuildLegalForm(
            StorageAttributesMapper mapper
        )
        {
            // This table gets tracking mappings but no lifetime mappings, unlike corpo_actor
            // above. Adding lifetime columns here would need matching columns in the create
            // script.
            mapper.AddMapping(StandardAttributes.Id, "id");
            this.AddTrackingMappings(mapper);
            mapper.AddMapping(LegalFormAttributes.NameId, "name_id");
            mapper.AddMapping(LegalFormAttributes.LinkedTitles, "linked_titles");
            mapper.AddMapping(LegalFormAttributes.LinkedShareOperations, "linked_share_operations");
        }

        /// <summary>
        /// Builds the share account schema mappings
        /// </summary>
        /// <param name="mapper">reference to the mapper instance</param>
        protected override void BuildShareAccountMappings(
            StorageAttributesMapper mapper
        )
        {
            // The base call keeps every column mapped by earlier versions. Leaving it out would
            // drop those columns from the share account mapping.
            base.BuildShareAccountMappings(mapper);
            mapper.AddMapping(ShareAccountAttributes.CorpoActorId, "corpo_actor_id");
        }

        /// <summary>
        /// Build corpo_legal_system mappings
        /// </summary>
        protected override void BuildCorpoLegalSystemMapping(
            StorageAttributesMapper mapper
        )
        {
            // The base mappings come first, then the two columns added at 1.17.
            base.BuildCorpoLegalSystemMapping(mapper);
            mapper.AddMapping(CorpoLegalSystemAttributes.LegalFormId, "legal_form_id");
            mapper.AddMapping(CorpoLegalSystemAttributes.Metadata, "metadata");
        }

        /// <summary>
        /// Constructs the query to create the schema
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.17 tables resource is appended here, not the whole schema.
            return this.Storage.CreateQueryBuilder() + CorporateSchemaRes_1_17.tables;
        }

        /// <summary>
        /// Returns the logger instance
        /// </summary>
        private Logger Log
        {
            get
            {
                // The logger is created lazily on first access and then reused. There is no
                // locking, so concurrent first reads may each create one.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_17");
                }
                return m_logger;
            }
        }
    }
}
