/*
 * Builds version 1.0 of the index schema. c_tables creates the schema and its content table. The
 * constructor registers that table for DocGeneratorIndexedEntity.Content with BuildContentMapping,
 * which ties each attribute to its column. Every statement uses IF NOT EXISTS, so running the
 * script again over an existing database changes nothing. Later steps derive from this class and
 * override BuildCreateQuery.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// The search index of the document generator (schema "doc_generator_indexed"): one row per content item,
    /// under its id, with its searched texts and the values its list shows and filters on. The
    /// secondary indexes are built by DAIndexedContent.
    /// </summary>
    public class DADocGeneratorIndexedSchema_1_0 : DAIndexedDataSchema
    {
        /// <summary>
        /// Public so other code can name the schema, and passed to the base as the schema's name.
        /// </summary>
        public const string c_name = "doc_generator_indexed";

        /// <summary>
        /// id is a plain integer and not serial, so the writer must supply it. search_parts is a
        /// text array, while search_string is a single text.
        /// </summary>
        private const string c_tables = @"CREATE SCHEMA IF NOT EXISTS doc_generator_indexed;
CREATE TABLE IF NOT EXISTS doc_generator_indexed.content (
    id integer PRIMARY KEY,
    search_parts text[],
    search_string text,
    name text,
    description text,
    elem_type integer,
    library text,
    licence_code text,
    is_inactive boolean,
    class_def_ids integer[],
    class_item_ids integer[]
);";

        /// <summary>
        /// Shorthand for version 1.0. The second constructor lets derived steps pass their own
        /// version.
        /// </summary>
        public DADocGeneratorIndexedSchema_1_0(DbStorage storage) : this(new Version(1, 0), storage)
        {
        }

        public DADocGeneratorIndexedSchema_1_0(Version version, DbStorage storage)
            : base(typeof(DocGeneratorIndexedEntity), c_name, version, storage)
        {
            // Registration happens in the constructor, so every derived step that chains to it
            // keeps the content table.
            RegisterTable(DocGeneratorIndexedEntity.Content, "doc_generator_indexed.content", BuildContentMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + c_tables;
        }

        /// <summary>
        /// Virtual so a later step can call base and then add columns. The column names must match
        /// c_tables exactly.
        /// </summary>
        protected virtual void BuildContentMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(StandardIndexedAttributes.SearchParts, "search_parts");
            mapper.AddMapping(StandardIndexedAttributes.SearchString, "search_string");
            mapper.AddMapping(IndexedContentAttributes.Name, "name");
            mapper.AddMapping(IndexedContentAttributes.Description, "description");
            mapper.AddMapping(IndexedContentAttributes.ElemType, "elem_type");
            mapper.AddMapping(IndexedContentAttributes.Library, "library");
            mapper.AddMapping(IndexedContentAttributes.LicenceCode, "licence_code");
            mapper.AddMapping(IndexedContentAttributes.IsInactive, "is_inactive");
            mapper.AddMapping(IndexedContentAttributes.ClassificationDefIds, "class_def_ids");
            mapper.AddMapping(IndexedContentAttributes.ClassificationItemIds, "class_item_ids");
        }
    }
}
