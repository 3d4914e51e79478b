/*
 * Describes version 1.0 of the "third_party" storage schema for ThirdPartyEntity. Construction
 * registers the "third_party.data" table and binds it to a mapping method that maps id, tracking,
 * object_data and type. BuildCreateQuery provides the create statements from a resource.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataAccess.Schemas;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.ThirdParty.DataAccess
{
    public class DAThirdPartyIntegrationSchema_1_0 : DASchema
    {
        #region Members 

        private Logger m_logger;
        /// <summary>
        /// The schema name is passed to the base constructor together with the entity type and the
        /// version.
        /// </summary>
        private static String c_name = "third_party";

        #region Constructors 1.0

        /// <summary>
        /// Defaults the version to 1.0 and chains to the full constructor.
        /// </summary>
        public DAThirdPartyIntegrationSchema_1_0(DbStorage storage) : this(new Version(1, 0), storage)
        {
        }

        public DAThirdPartyIntegrationSchema_1_0(Version version, DbStorage storage)
            : base(typeof(ThirdPartyEntity), c_name, version, storage)
        {
            // The mapping method is passed as a delegate, so BuildThirdPartyDataMapping runs when
            // the base class builds the table mapping, not here.
            RegisterTable(
                (Enum)ThirdPartyEntity.ThirdPartyData,
                "third_party.data",
                BuildThirdPartyDataMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // The resource text is appended to a new query builder from the current storage.
            return Storage.CreateQueryBuilder()
                + ThirdPartyIntegrationSchemaRes_1_0.tables;
        }

        /// <summary>
        /// Build third party data table mapping
        /// </summary>
        protected virtual void BuildThirdPartyDataMapping(StorageAttributesMapper mapper)
        {
            // identifier
            mapper.AddMapping(StandardAttributes.ID, "id");

            // tracking
            AddTrackingMappings(mapper);

            mapper.AddMapping(ThirdPartyDataAttributes.ObjectData, "object_data");
            mapper.AddMapping(ThirdPartyDataAttributes.Type, "type");
        }
        #endregion

        #region Properties


        /// <summary>
        /// Return an instance of the logger
        /// </summary>
        Logger Log
        {
            get
            {
                // The logger is created on first access and then reused from m_logger.
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger(
                       "OBVATO.Core.DataAccess.DAIntegritySchema_1_0");
                }
                return m_logger;
            }
        }

        #endregion

        #endregion
    }
}
