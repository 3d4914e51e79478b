/*
 * Schema step 1.4 adds the mapping_state and ignored columns to jaltetro_import: its create query
 * runs only the 1.4 "tables" script, and its mapping callback extends the 1.3 mapping.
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
    /// Step 1.4: the mapping state and the ignored flag of the nodes to import.
    /// </summary>
    public class DAImportExportSchema_1_4 : DAImportExportSchema_1_3
    {
        public DAImportExportSchema_1_4(DbStorage storage) : this(new Version(1, 4), storage) { }
        public DAImportExportSchema_1_4(Version version, DbStorage storage) : base(version, storage) { }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + ImportExportSchemaRes_1_4.tables;
        }

        protected override void BuildJaltetroImportMapping(StorageAttributesMapper mapper)
        {
            // The base columns must be mapped first; without this call the mapping would hold only
            // the two new columns.
            base.BuildJaltetroImportMapping(mapper);
            mapper.AddMapping(JaltetroImportAttributes.MappingState, "mapping_state");
            mapper.AddMapping(JaltetroImportAttributes.Ignored, "ignored");
        }
    }
}
