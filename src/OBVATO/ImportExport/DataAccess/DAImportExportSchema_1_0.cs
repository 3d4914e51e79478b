/*
 * Defines step 1.0 of the import_export schema. The constructor registers the id_mapping table
 * with a callback that maps each attribute to its column, and BuildCreateQuery returns the table
 * creation script. Later steps derive from this class, pass their own version through the second
 * constructor and replace only the create query, so they keep the same table registration.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.ImportExport.DataAccess.Schemas;
using OBVATO.ImportExport.DataObjects;

namespace OBVATO.ImportExport.DataAccess
{
    /// <summary>
    /// Step 1.0 of the import_export schema: the id mapping table (import_export.id_mapping),
    /// which ties each imported object to the object of the outside source it came from.
    /// </summary>
    public class DAImportExportSchema_1_0 : DASchema
    {
        private static String c_name = "import_export";

        public DAImportExportSchema_1_0(DbStorage storage) : this(new Version(1, 0), storage) { }

        public DAImportExportSchema_1_0(Version version, DbStorage storage)
            : base(typeof(MappingEntity), c_name, version, storage)
        {
            RegisterTable(MappingEntity.IdMapping, "import_export.id_mapping", BuildIdMappingMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + ImportExportSchemaRes_1_0.tables;
        }

        /// <summary>
        /// Virtual so that a derived step can change the column map. The base adds the tracking
        /// columns between the id and the mapping columns.
        /// </summary>
        protected virtual void BuildIdMappingMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(IdMappingAttributes.ObjectClassId, "object_class_id");
            mapper.AddMapping(IdMappingAttributes.ObjectId, "object_id");
            mapper.AddMapping(IdMappingAttributes.ExternalClassId, "external_class_id");
            mapper.AddMapping(IdMappingAttributes.ExternalId, "external_id");
            mapper.AddMapping(IdMappingAttributes.ExternalName, "external_name");
        }
    }
}
