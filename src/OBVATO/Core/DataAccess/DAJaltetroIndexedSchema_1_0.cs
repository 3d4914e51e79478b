/*
 * Declares version 1.0 of an indexed schema for documents, built directly on DAIndexedDataSchema
 * rather than on an earlier version. The constructor hands the base the IndexedJaltetroEntity type
 * and the name in c_name, then registers one document table. That table's mapping holds the id,
 * the standard search columns and the document's descriptive columns. The create query supplies
 * the 1.0 table script, while both index queries return empty builders, so this schema drops or
 * creates no per-table indexes.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAJaltetroIndexedSchema_1_0 : DAIndexedDataSchema
    {
        #region Constructors
        /// <summary>
        /// Chains with version 1.0; DAJaltetroIndexedSchema_1_1 passes 1.1 through the other
        /// constructor instead.
        /// </summary>
        public DAJaltetroIndexedSchema_1_0(DbStorage storage) : this(new Version(1, 0), storage) { }
        /// <summary>
        /// Both c_name and the IndexedJaltetroEntity type identify this index to the base class, so they
        /// must stay matched.
        /// </summary>
        public DAJaltetroIndexedSchema_1_0(Version version, DbStorage storage) : base(typeof(IndexedJaltetroEntity), c_name, version, storage)
        {
            RegisterTable(IndexedJaltetroEntity.Doc, "indexed_data.gdedoc", BuildIndexedDocMapping);
        }
        #endregion Constructors

        #region Protected methods
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + JaltetroIndexedSchemaRes_1_0.tables;
        }
        /// <summary>
        /// Ignores entity, including the null default, and returns a fresh empty builder.
        /// </summary>
        protected override QueryBuilder BuildRemoveTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }
        /// <summary>
        /// Like the remove query, this returns an empty builder for any entity, so no index
        /// statements are produced.
        /// </summary>
        protected override QueryBuilder BuildCreateTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }
        /// <summary>
        /// Unlike the other entity mappings in these schemas, this one adds no tracking columns.
        /// After the id come the search parts and search string, then the object class, object id
        /// and object description, and finally the file and classification columns.
        /// </summary>
        protected virtual void BuildIndexedDocMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(StandardIndexedAttributes.SearchParts, "search_parts");
            mapper.AddMapping(StandardIndexedAttributes.SearchString, "search_string");
            mapper.AddMapping(IndexedJaltetroDocAttributes.ObjectClassId, "object_class_id");
            mapper.AddMapping(IndexedJaltetroDocAttributes.ObjectId, "object_id");
            mapper.AddMapping(IndexedJaltetroDocAttributes.ObjectDescription, "object_description");
            mapper.AddMapping(IndexedJaltetroDocAttributes.Name, "name");
            mapper.AddMapping(IndexedJaltetroDocAttributes.Size, "file_size");
            mapper.AddMapping(IndexedJaltetroDocAttributes.FileDate, "file_date");
            mapper.AddMapping(IndexedJaltetroDocAttributes.UserDefinedDate, "user_date");
            mapper.AddMapping(IndexedJaltetroDocAttributes.Folder, "folder");
            mapper.AddMapping(IndexedJaltetroDocAttributes.ClassificationDefIds, "class_def_ids");
            mapper.AddMapping(IndexedJaltetroDocAttributes.ClassificationItemIds, "class_item_ids");
        }
        #endregion Protected methods

        #region Private fields and properties
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DDADocGeneratorIndexedSchema_1_0");
                }

                return m_logger;
            }
        }
        #endregion Private fields and properties

        private Logger m_logger;
        /// <summary>
        /// Static and not readonly, so its value exists before any instance is built. Reassigning
        /// it would change the name passed to every later constructor call.
        /// </summary>
        public static string c_name = "indexed_data\\jaltetro";
    }
}
