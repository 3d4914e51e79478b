/*
 * Maps the list entities (string lists, system and user strings, keywords and keyword links) to
 * tables in the "list" schema. The constructor registers each entity with its table name and a
 * private callback that fills the attribute-to-column mapper. None of these callbacks is virtual,
 * so a subclass cannot extend them by override. BuildCreateQuery joins the list resources from
 * schema through data.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.List;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Schema for lists of strings
    /// </summary>
    public class DAListSchema_1_0 : DASchema
    {
        #region Constants
        /// <summary>
        /// Private, unlike the business and integrity names, so no other class can read it.
        /// </summary>
        private static string c_name = "list";
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="storage">provider to use to store his data</param>
        public DAListSchema_1_0(DbStorage storage)
            : this(new Version(1, 0), storage)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DAListSchema_1_0(Version version, DbStorage storage)
            : base(typeof(DataObjects.ListEntity), c_name, version, storage)
        {
            RegisterTable(ListEntity.StringList, "list.string_list", BuildStringListMapping);
            // System and user strings sit in separate tables with their own mappings; only the
            // system one has a system_id column.
            RegisterTable(ListEntity.SystemString, "list.system_string_table", BuildSystemStringMapping);
            RegisterTable(ListEntity.UserString, "list.user_string_table", BuildUserStringMapping);
            RegisterTable(ListEntity.Keyword, "list.keyword", BuildKeywordMapping);
            // Keyword links tie a keyword to an object by class and id.
            RegisterTable(ListEntity.KeywordLink, "list.keywordlink", BuildKeywordLinkMapping);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Create schema resource.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Sequences come before stored procedures here, whereas the business 1.0 query puts
            // stored procedures first; tables and data come last in both.
            return (Storage.CreateQueryBuilder() +
                    ListSchemaRes_1_0.schema + 
                    ListSchemaRes_1_0.types +
                    ListSchemaRes_1_0.sequences +
                    ListSchemaRes_1_0.storedprocs +
                    ListSchemaRes_1_0.tables +
                    ListSchemaRes_1_0.data);
        }
        #endregion

        #region Record span mapping
        private void BuildStringListMapping(StorageAttributesMapper mapper)
        {
            // String lists map their own fields plus two modified columns, and add no lifetime
            // columns.
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(StringListAttributes.Type, "type");
            mapper.AddMapping(StringListAttributes.Name, "name");
            mapper.AddMapping(StringListAttributes.IsSystemOnly, "is_system_only");
            mapper.AddMapping(StringListAttributes.HasSubStringList, "has_sub_string_list");

            // Sets only modified-on and modified-by by hand rather than calling
            // AddTrackingMappings as the other list tables do.
            mapper.AddMapping(TrackingAttributes.ModifiedOn, "modified_on");
            mapper.AddMapping(TrackingAttributes.ModifiedBy, "modified_by");
        }

        private void BuildSystemStringMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(SystemStringAttributes.Type, "type");
            mapper.AddMapping(SystemStringAttributes.StringId, "string_id");
            // system_id is the one column the system string mapping has that the user string
            // mapping lacks.
            mapper.AddMapping(SystemStringAttributes.SystemId, "system_id");
            mapper.AddMapping(SystemStringAttributes.Value, "value");
            mapper.AddMapping(SystemStringAttributes.Language, "language");
        }

        private void BuildUserStringMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(UserStringAttributes.Type, "type");
            mapper.AddMapping(UserStringAttributes.StringId, "string_id");
            mapper.AddMapping(UserStringAttributes.Value, "value");
            mapper.AddMapping(UserStringAttributes.Language, "language");
        }

        /// <summary>
        /// Keywords are scoped by object class and group, and carry a parent_id, a key and a
        /// system_id.
        /// </summary>
        private void BuildKeywordMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            mapper.AddMapping(KeywordAttributes.ObjectClassId, "object_class_id");
            mapper.AddMapping(KeywordAttributes.ParentId, "parent_id");
            mapper.AddMapping(KeywordAttributes.GroupId, "group_id");
            mapper.AddMapping(KeywordAttributes.Key, "key");
            mapper.AddMapping(KeywordAttributes.SystemId, "system_id");            
        }

        private void BuildKeywordLinkMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            // keyword_id plus object_class_id and object_id link one keyword to one object, and
            // group_id is also stored on the link.
            mapper.AddMapping(KeywordLinkAttributes.KeywordId, "keyword_id");
            mapper.AddMapping(KeywordLinkAttributes.ObjectId, "object_id");
            mapper.AddMapping(KeywordLinkAttributes.ObjectClassId, "object_class_id");
            mapper.AddMapping(KeywordLinkAttributes.GroupId, "group_id");            
        }
        #endregion

        #region Properties
        /// <summary>
        /// Created on first access and then cached in m_logger.
        /// </summary>
        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAListSchema_1_0"));
        private Logger m_logger = null;
        #endregion
    }
}
