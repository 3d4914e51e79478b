/*
 * Builds version 1.3 of the index, which adds the excel_template table. The constructor chains
 * through 1.1 and 1.0, so the content table is registered first and this table after it. Its
 * create query holds only the new table's script.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// Step 1.3 of the document generator's search index: the Excel templates.
    /// </summary>
    public class DADocGeneratorIndexedSchema_1_3 : DADocGeneratorIndexedSchema_1_1
    {
        /// <summary>
        /// Uses the same search columns and integer id without serial as the content table, plus
        /// classification id arrays.
        /// </summary>
        private const string c_script = @"CREATE TABLE IF NOT EXISTS doc_generator_indexed.excel_template (
    id integer PRIMARY KEY,
    search_parts text[],
    search_string text,
    name text,
    description text,
    data_type integer,
    file_path text,
    class_def_ids integer[],
    class_item_ids integer[]
);";

        public DADocGeneratorIndexedSchema_1_3(DbStorage storage) : this(new Version(1, 3), storage)
        {
        }

        public DADocGeneratorIndexedSchema_1_3(Version version, DbStorage storage) : base(version, storage)
        {
            // BuildExcelTemplateMapping is virtual, so a derived step's override is the one bound
            // here.
            RegisterTable(DocGeneratorIndexedEntity.ExcelTemplate, "doc_generator_indexed.excel_template", BuildExcelTemplateMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Holds only this step's script. base is not called, so earlier tables aren't
            // repeated.
            return Storage.CreateQueryBuilder() + c_script;
        }

        /// <summary>
        /// The column names must match c_script. A derived step can call base and then append its
        /// own columns.
        /// </summary>
        protected virtual void BuildExcelTemplateMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(StandardIndexedAttributes.SearchParts, "search_parts");
            mapper.AddMapping(StandardIndexedAttributes.SearchString, "search_string");
            mapper.AddMapping(IndexedExcelTemplateAttributes.Name, "name");
            mapper.AddMapping(IndexedExcelTemplateAttributes.Description, "description");
            mapper.AddMapping(IndexedExcelTemplateAttributes.DataType, "data_type");
            mapper.AddMapping(IndexedExcelTemplateAttributes.FilePath, "file_path");
            mapper.AddMapping(IndexedExcelTemplateAttributes.ClassificationDefIds, "class_def_ids");
            mapper.AddMapping(IndexedExcelTemplateAttributes.ClassificationItemIds, "class_item_ids");
        }
    }
}
