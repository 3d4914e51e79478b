/*
 * Builds import_export schema step 1.3 on top of step 1.2. The constructor registers the
 * jaltetro_import table together with a callback that maps its columns, and the create query runs
 * this step's embedded "tables" script. The mapping callback is virtual so that later steps can
 * extend the column list.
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
    /// Step 1.3: the tree of files and folders to import as documents
    /// (import_export.jaltetro_import).
    /// </summary>
    public class DAImportExportSchema_1_3 : DAImportExportSchema_1_2
    {
        /// <summary>
        /// Chains to the two-argument constructor with version 1.3; a subclass passes its own
        /// version through the other constructor instead.
        /// </summary>
        public DAImportExportSchema_1_3(DbStorage storage) : this(new Version(1, 3), storage) { }

        public DAImportExportSchema_1_3(Version version, DbStorage storage) : base(version, storage)
        {
            // The table is registered only here; step 1.4 overrides the mapping callback rather
            // than registering again, so the table's columns build up along the inheritance chain.
            RegisterTable(MappingEntity.JaltetroImport, "import_export.jaltetro_import", BuildJaltetroImportMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Starts from a fresh builder rather than from base.BuildCreateQuery(), so this query
            // holds only the 1.3 script.
            return Storage.CreateQueryBuilder() + ImportExportSchemaRes_1_3.tables;
        }

        protected virtual void BuildJaltetroImportMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            // parent_id links each file or folder node to its parent, which gives the import tree
            // its shape.
            mapper.AddMapping(HierarchicalAttributes.ParentId, "parent_id");
            mapper.AddMapping(JaltetroImportAttributes.Name, "name");
            mapper.AddMapping(JaltetroImportAttributes.FullName, "full_name");
            mapper.AddMapping(JaltetroImportAttributes.IsDirectory, "is_directory");
            mapper.AddMapping(JaltetroImportAttributes.Size, "size");
            mapper.AddMapping(JaltetroImportAttributes.FileCreated, "file_created");
            mapper.AddMapping(JaltetroImportAttributes.FileModified, "file_modified");
            mapper.AddMapping(JaltetroImportAttributes.JaltetroDocId, "jaltetro_doc_id");
            mapper.AddMapping(JaltetroImportAttributes.ObjectClassId, "object_class_id");
            mapper.AddMapping(JaltetroImportAttributes.ObjectId, "object_id");
        }
    }
}
