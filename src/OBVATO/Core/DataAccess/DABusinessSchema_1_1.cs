/*
 * Extends the 1.0 business schema to version 1.1. The constructor lets the base register all 1.0
 * tables and then registers the property definition, property and notification tables. Two mapping
 * methods are overridden to run the base mapping and then append one column each. Because the base
 * constructor registers those methods as delegates on this instance, the 1.1 versions are the ones
 * used. BuildCreateQuery supplies stored procedures, tables and data for 1.1, with no schema,
 * types or sequences section.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DABusinessSchema_1_1 : DABusinessSchema_1_0
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="storage"></param>
        public DABusinessSchema_1_1(DbStorage storage) : this(new Version(1, 1), storage)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="version"></param>
        /// <param name="storage"></param>
        public DABusinessSchema_1_1(Version version, DbStorage storage) : base(version, storage)
        {
            // By this point the base constructor has already registered every 1.0 table; these
            // three are added on top for 1.1.
            RegisterTable(BusinessEntity.BusinessObjectPropertyDef, "business.bo_property_def", BuildBusinessObjectPropertyDefMapping);
            RegisterTable(BusinessEntity.BusinessObjectProperty, "business.bo_property", BuildBusinessObjectPropertyMapping);
            RegisterTable(BusinessEntity.Notification, "business.notification", BuildNotificationMapping);
        }

        /// <summary>
        /// Called by schemas to get the query to build the database tree
        /// </summary>
        /// <returns></returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Get the schema creation query
            QueryBuilder result = Storage.CreateQueryBuilder() +
                    BusinessSchemaRes_1_1.storedprocs +
                    BusinessSchemaRes_1_1.tables +
                    BusinessSchemaRes_1_1.data;

            // Stored procedures come first and data last, so the inserts follow the creation of
            // the tables they fill.
            return result;
        }
      
        #region Build items mapping
        /// <summary>
        /// Builds BusinessObjectPropertyDef mapping
        /// </summary>
        /// <param name="mapper">destination mapper to build</param>
        private void BuildBusinessObjectPropertyDefMapping(StorageAttributesMapper mapper)
        {
            // Each definition row takes the id and tracking columns like most business tables.
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(BusinessObjectPropertyDefAttributes.SystemId, "system_id");
            // A definition is tied to an object class and refers to a description and a category
            // by id.
            mapper.AddMapping(BusinessObjectPropertyDefAttributes.ObjectClassId, "object_class_id");
            mapper.AddMapping(BusinessObjectPropertyDefAttributes.DescriptionId, "description_id");
            mapper.AddMapping(BusinessObjectPropertyDefAttributes.DataType, "data_type");
            mapper.AddMapping(BusinessObjectPropertyDefAttributes.CanBeFiltered, "can_be_filtered");
            mapper.AddMapping(BusinessObjectPropertyDefAttributes.CategoryId, "category_id");

        }
        /// <summary>
        /// Build BusinessObjectProperty mapping
        /// </summary>
        /// <param name="mapper">destination mapper to build</param>
        private void BuildBusinessObjectPropertyMapping(StorageAttributesMapper mapper)
        {
            // A property row links a definition to one object through the object_class_id and
            // object_id pair.
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(BusinessObjectPropertyAttributes.DefinitionId, "definition_id");
            mapper.AddMapping(BusinessObjectPropertyAttributes.ObjectClassId, "object_class_id");
            mapper.AddMapping(BusinessObjectPropertyAttributes.ObjectId, "object_id");

            // All five value columns are mapped for every property row, whatever data_type its
            // definition holds.
            mapper.AddMapping(BusinessObjectPropertyAttributes.BoolValue, "bool_value");
            mapper.AddMapping(BusinessObjectPropertyAttributes.IntegerValue, "integer_value");
            mapper.AddMapping(BusinessObjectPropertyAttributes.DecimalValue, "decimal_value");
            mapper.AddMapping(BusinessObjectPropertyAttributes.TimestampValue, "timestamp_value");
            mapper.AddMapping(BusinessObjectPropertyAttributes.TextValue, "text_value");

        }

        /// <summary>
        /// Build Notification mapping
        /// </summary>
        /// <param name="mapper">destination mapper to build</param>
        private void BuildNotificationMapping(StorageAttributesMapper mapper)
        {
            // Notifications refer to an object by class and id, like properties, and carry a
            // level, title and message.
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(NotificationAttributes.ObjectClassId, "object_class_id");
            mapper.AddMapping(NotificationAttributes.ObjectId, "object_id");
            mapper.AddMapping(NotificationAttributes.Level, "level");

            mapper.AddMapping(NotificationAttributes.Title, "title");
            mapper.AddMapping(NotificationAttributes.Message, "message");
    
        }

        /// <summary>
        /// Override version in 1_1
        /// </summary>
        /// <param name="mapper"></param>
        protected override void BuildIdNumberDescriptorMapping(StorageAttributesMapper mapper)
        {
            // Call base
            base.BuildIdNumberDescriptorMapping(mapper);

            // Add 1_1 things...
            mapper.AddMapping(IdNumberDescriptorAttributes.SystemId, "system_id");
        }

        /// <summary>
        /// Override version in 1_1
        /// </summary>
        /// <param name="mapper"></param>
        protected override void BuildPhysicalActorMapping(StorageAttributesMapper mapper)
        {
            // Call base
            base.BuildPhysicalActorMapping(mapper);

            // Add 1_1 things...
            mapper.AddMapping(PhysicalActorAttributes.CompanyId, "company_id");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Created on first access and then cached in m_logger.
        /// </summary>
        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_1"));
        private Logger m_logger = null;

        #endregion
    }
}
