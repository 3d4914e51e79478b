/*
 * Stores and reads content items. Each item is one row in a shared base table plus one row, with
 * the same id, in the table for its type: doc, text, group, paper, template, chain or email. The
 * constructor resolves every type table name once from storage, and the create, load, save and
 * delete builders combine those names with column names from ColumnName. ContentType is an enum
 * inside attribute collections but a lowercase string in the database. FromAttribute converts it
 * for writing and ToAttribute converts it back. The EmailSubject column is written and read only
 * when the storage reports schema "1.13" as created, and create, load and save all make that same
 * check.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// Data access for content items split across a base table and seven type tables. The entity
    /// list given to the base constructor names ContentBase first and the seven type entities after
    /// it. In the queries, the unqualified TableName and ColumnName act on the ContentBase table,
    /// while the type tables are named through the cached properties below.
    /// </summary>
    internal class DAContentBase : DataAccessBase
    {
        #region Members

        /// <summary>
        /// Resolved once in the constructor and never reassigned. Each holds the name of one type
        /// table keyed by the same id as the base row.
        /// </summary>
        private string m_ContentDocTableName;
        private string m_ContentGroupTableName;
        private string m_ContentTextTableName;
        private string m_ContentPaperTableName;
        private string m_ContentTemplateTableName;
        private string m_ContentChainTableName;
        private string m_ContentEmailTableName;
        /// <summary>
        /// Stays null until the Log property first creates it.
        /// </summary>
        private Logger m_logger;
        
        #endregion

        /// <summary>
        /// The base constructor runs before this body, so Storage is already set when the table
        /// names are resolved below.
        /// </summary>
        public DAContentBase(DbStorage storage)
            : base(new List<Enum> {DocGeneratorEntity.ContentBase,
                DocGeneratorEntity.ContentDoc, DocGeneratorEntity.ContentGroup, DocGeneratorEntity.ContentText,
                DocGeneratorEntity.ContentPaper, DocGeneratorEntity.ContentTemplate, DocGeneratorEntity.ContentChain,
                DocGeneratorEntity.ContentEmail},
                storage)
        {
            // Caching the names here lets every query builder reuse them without asking storage
            // again on each call.
            m_ContentDocTableName = Storage.TableName(DocGeneratorEntity.ContentDoc);
            m_ContentGroupTableName = Storage.TableName(DocGeneratorEntity.ContentGroup);
            m_ContentTextTableName = Storage.TableName(DocGeneratorEntity.ContentText);
            m_ContentPaperTableName = Storage.TableName(DocGeneratorEntity.ContentPaper);
            m_ContentTemplateTableName = Storage.TableName(DocGeneratorEntity.ContentTemplate);
            m_ContentChainTableName = Storage.TableName(DocGeneratorEntity.ContentChain);
            m_ContentEmailTableName = Storage.TableName(DocGeneratorEntity.ContentEmail);
        }

        #region properties
        
        /// <summary>
        /// Read-only accessors for the cached type table names; the query builders use these rather
        /// than the fields.
        /// </summary>
        public string ContentDocTableName
        {
            get { return m_ContentDocTableName; }
        }

        public string ContentGroupTableName
        {
            get { return m_ContentGroupTableName; }
        }

        public string ContentTextTableName
        {
            get { return m_ContentTextTableName; }
        }

        public string ContentPaperTableName
        {
            get { return m_ContentPaperTableName; }
        }

        public string ContentTemplateTableName
        {
            get { return m_ContentTemplateTableName; }
        }

        public string ContentChainTableName
        {
            get { return m_ContentChainTableName; }
        }

        public string ContentEmailTableName
        {
            get { return m_ContentEmailTableName; }
        }
        #endregion

        #region ToAttribute
        /// <summary>
        /// Converts a database value into an attribute value. For ContentType, the stored string
        /// becomes the enum; every other attribute is passed to the base implementation. For
        /// example, "chain" gives ContentType.Chain. The comparisons are exact and case-sensitive,
        /// so "Chain", an unknown string or null all give ContentType.Doc.
        /// </summary>
        public override object ToAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(ContentBaseAttributes.ContentType))
            {
                // A value that is not a string becomes null here, matches no branch, and so yields
                // the Doc default.
                string ss = value as string;
                ContentType state = ContentType.Doc;
                if (ss == "text")
                {
                    state = ContentType.Text;
                }
                else if(ss == "group")
                {
                    state = ContentType.Group;
                }
                else if(ss == "paper")
                {
                    state = ContentType.Paper;
                }
                else if(ss == "template")
                {
                    state = ContentType.Template;
                }
                else if(ss == "chain")
                {
                    state = ContentType.Chain;
                }
                else if(ss == "email")
                {
                    state = ContentType.Email;
                }
                return state;
            }
            return base.ToAttribute(attribute, value);
        }
        #endregion

        #region FromAttribute
        /// <summary>
        /// The inverse of ToAttribute, used when writing. The ContentType enum becomes its
        /// lowercase string, so Email gives "email", and any enum value without a branch gives
        /// "doc". This keeps Doc and "doc" round-tripping through both methods.
        /// </summary>
        public override object FromAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(ContentBaseAttributes.ContentType))
            {
                string state = "doc";
                // Unboxing cast: value must be a boxed ContentType, or the cast throws before any
                // comparison is made.
                ContentType ss = (ContentType)value;
                if (ss == ContentType.Text)
                {
                    state = "text";
                }
                else if (ss == ContentType.Group)
                {
                    state = "group";
                }
                else if (ss == ContentType.Paper)
                {
                    state = "paper";
                }
                else if (ss == ContentType.Template)
                {
                    state = "template";
                }
                else if (ss == ContentType.Chain)
                {
                    state = "chain";
                }
                else if (ss == ContentType.Email)
                {
                    state = "email";
                }
                return state;
            }
            return base.FromAttribute(attribute, value);
        }
        #endregion

        #region BuildCreateQuery
        /// <summary>
        /// Build the query to create the data in the back end store
        /// </summary>
        /// <param name="attributes">the attributes to use in the query</param>
        /// <returns>a database query builder object that needs to be filled in with values before execution can take place</returns>
        protected override QueryBuilder BuildCreateQuery(JCAttributeCollection attributes)
        {
            // build the query for the item
            QueryBuilder sb;
            // Builds one statement that inserts the base row and the matching type row together.
            // The type row takes its id from the base insert, so both rows always share the same
            // id.
            sb = Storage.CreateQueryBuilder();

            // The base insert sits in the elem_insert CTE, and its RETURNING id is read by the
            // type insert further down via FROM elem_insert.
            sb += "WITH elem_insert AS";
            sb += "   (";
            sb += "   INSERT INTO " + TableName;
            sb += "                    (";
            // An Id of 0 leaves the column out, so the table's default supplies the id; any other
            // value is inserted explicitly.
            if (attributes[StandardAttributes.Id].CastTo<int>() != 0)
            {
                sb += ColumnName(StandardAttributes.Id) + ",";
            }
            // Each optional column ends with its own comma because Name follows with no leading
            // comma. The VALUES list below must test these same three conditions in the same order
            // so that columns and values stay aligned.
            if (attributes[TrackingAttributes.CreatedBy] != null)
            {
                sb += ColumnName(TrackingAttributes.CreatedBy) + ",";
            }
            if (attributes[TrackingAttributes.ModifiedBy] != null)
            {
                sb += ColumnName(TrackingAttributes.ModifiedBy) + ",";
            }
            // Name through UniqueGuid are always written, even when their attribute values are
            // null.
            sb += "                     " + ColumnName(ContentBaseAttributes.Name);
            sb += "                    ," + ColumnName(ContentBaseAttributes.Description);
            sb += "                    ," + ColumnName(ContentBaseAttributes.ContentType);
            sb += "                    ," + ColumnName(ContentBaseAttributes.Library);
            sb += "                    ," + ColumnName(ContentBaseAttributes.Version);
            sb += "                    ," + ColumnName(ContentBaseAttributes.TutorialHelpId);
            sb += "                    ," + ColumnName(ContentBaseAttributes.LicenceCode);
            sb += "                    ," + ColumnName(ContentBaseAttributes.IsInactive);
            sb += "                    ," + ColumnName(ContentBaseAttributes.UniqueGuid);
            sb += "                    )";
            sb += "   VALUES (";
            // Mirrors the optional column tests above; changing one side without the other shifts
            // every following value into the wrong column.
            if (attributes[StandardAttributes.Id].CastTo<int>() != 0)
            {
                sb += sb.FormatParam(attributes[StandardAttributes.Id]) + ",";
            }
            if (attributes[TrackingAttributes.CreatedBy] != null)
            {
                sb += sb.FormatParam(attributes[TrackingAttributes.CreatedBy]) + ",";
            }
            if (attributes[TrackingAttributes.ModifiedBy] != null)
            {
                sb += sb.FormatParam(attributes[TrackingAttributes.ModifiedBy]) + ",";
            }
            sb += "           " + sb.FormatParam(attributes[ContentBaseAttributes.Name]);
            sb += "          ," + sb.FormatParam(attributes[ContentBaseAttributes.Description]);
            // ContentType is written as its string form, so ContentType.Template is stored as
            // "template".
            sb += "          ," + sb.FormatParam(FromAttribute(ContentBaseAttributes.ContentType, attributes[ContentBaseAttributes.ContentType]));
            sb += "          ," + sb.FormatParam(attributes[ContentBaseAttributes.Library]);
            sb += "          ," + sb.FormatParam(attributes[ContentBaseAttributes.Version]);
            sb += "          ," + sb.FormatParam(attributes[ContentBaseAttributes.TutorialHelpId]);
            sb += "          ," + sb.FormatParam(attributes[ContentBaseAttributes.LicenceCode]);
            sb += "          ," + sb.FormatParam(attributes[ContentBaseAttributes.IsInactive]);
            sb += "          ," + sb.FormatParam(attributes[ContentBaseAttributes.UniqueGuid]);
            sb += "          )";
            sb += "   RETURNING " + ColumnName(StandardAttributes.Id);
            sb += "   )";

            // Compares the boxed attribute value against the enum, so the attribute must hold a
            // ContentType and not its string form. The matching branch appends the INSERT that
            // consumes the CTE.
            if (attributes[ContentBaseAttributes.ContentType].Equals(ContentType.Doc))
            {
                // INSERT ... SELECT has no column list, so the values are positional and must
                // follow the type table's column order: the id from the CTE, the constant false,
                // then the type's own fields.
                sb += "INSERT INTO " + ContentDocTableName;
                sb += "SELECT " + ColumnName(StandardAttributes.Id);
                sb += "      ," + sb.FormatParam(false);
                sb += "      ," + sb.FormatParam(attributes[ContentDocAttributes.DocPath]);
                sb += "      ," + sb.FormatParam(attributes[ContentDocAttributes.IsRepeat]);
            }
            else if (attributes[ContentBaseAttributes.ContentType].Equals(ContentType.Text))
            {
                sb += "INSERT INTO " + ContentTextTableName;
                sb += "SELECT " + ColumnName(StandardAttributes.Id);
                sb += "      ," + sb.FormatParam(false);
                sb += "      ," + sb.FormatParam(attributes[ContentTextAttributes.Text]);
                sb += "      ," + sb.FormatParam(attributes[ContentTextAttributes.NoConfirmation]);
            }
            else if (attributes[ContentBaseAttributes.ContentType].Equals(ContentType.Group))
            {
                // Group rows carry only the id and the constant false, with no fields of their
                // own.
                sb += "INSERT INTO " + ContentGroupTableName;
                sb += "SELECT " + ColumnName(StandardAttributes.Id);
                sb += "      ," + sb.FormatParam(false);
            }
            else if (attributes[ContentBaseAttributes.ContentType].Equals(ContentType.Paper))
            {
                sb += "INSERT INTO " + ContentPaperTableName;
                sb += "SELECT " + ColumnName(StandardAttributes.Id);
                sb += "      ," + sb.FormatParam(false);
                sb += "      ," + sb.FormatParam(attributes[ContentPaperAttributes.PaperPath]);
            }
            else if (attributes[ContentBaseAttributes.ContentType].Equals(ContentType.Template))
            {
                sb += "INSERT INTO " + ContentTemplateTableName;
                sb += "SELECT " + ColumnName(StandardAttributes.Id);
                sb += "      ," + sb.FormatParam(false);
                sb += "      ," + sb.FormatParam(attributes[ContentTemplateAttributes.PaperId]);
                sb += "      ," + sb.FormatParam(attributes[ContentTemplateAttributes.TemplatePath]);
                sb += "      ," + sb.FormatParam(attributes[ContentTemplateAttributes.UserImported]);
            }
            else if (attributes[ContentBaseAttributes.ContentType].Equals(ContentType.Chain))
            {
                // Chain rows, like group rows, hold only the id and the constant false.
                sb += "INSERT INTO " + ContentChainTableName;
                sb += "SELECT " + ColumnName(StandardAttributes.Id);
                sb += "      ," + sb.FormatParam(false);
            }
            else if (attributes[ContentBaseAttributes.ContentType].Equals(ContentType.Email))
            {
                sb += "INSERT INTO " + ContentEmailTableName;
                sb += "SELECT " + ColumnName(StandardAttributes.Id);
                sb += "      ," + sb.FormatParam(false);
                sb += "      ," + sb.FormatParam(attributes[ContentEmailAttributes.EmailText]);
                // The subject is added only once schema "1.13" exists. Because the insert is
                // positional, the value count then matches the email table at either level: before
                // "1.13" it is id, false, text; from "1.13" on it is id, false, text, subject.
                if (Storage.IsSchemaCreated(DADocGeneratorSchema_1_0.c_name, "1.13"))
                {
                    sb += "      ," + sb.FormatParam(attributes[ContentEmailAttributes.EmailSubject]);
                }
            }

            // Reading the id from elem_insert ties the type row to the base row inserted in the
            // same statement.
            sb += "FROM elem_insert";
            // The id returned here is the type row's id, which equals the base row's id because it
            // was copied from the CTE.
            sb += "RETURNING " + ColumnName(StandardAttributes.Id);
            return sb;
        }
        #endregion

        #region BuildLoadQuery
        /// <summary>
        /// Build the specific query to load the data from the back end store
        /// </summary>
        /// <param name="id">the id of the data element to be loaded from the back end store</param>
        /// <returns>a database query builder object that needs to be filled in with values before execution can take place</returns>
        protected override QueryBuilder BuildLoadQuery(int id)
        {
            // build the query for the item
            QueryBuilder sb;
            // Loads one item by joining the base table to all seven type tables, returning base
            // columns and every type's fields in a single row.
            sb = Storage.CreateQueryBuilder();

            // Every column is qualified by its entity because the base and type tables all have an
            // Id column, compared in the ON clauses below.
            sb += "SELECT " + ColumnName(DocGeneratorEntity.ContentBase, StandardAttributes.Id);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentBase, TrackingAttributes.Created);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentBase, TrackingAttributes.CreatedBy);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentBase, TrackingAttributes.Modified);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentBase, TrackingAttributes.ModifiedBy);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentBase, ContentBaseAttributes.Name);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentBase, ContentBaseAttributes.Description);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentBase, ContentBaseAttributes.ContentType);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentBase, ContentBaseAttributes.Library);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentBase, ContentBaseAttributes.Version);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentBase, ContentBaseAttributes.TutorialHelpId);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentBase, ContentBaseAttributes.LicenceCode);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentBase, ContentBaseAttributes.IsInactive);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentBase, ContentBaseAttributes.UniqueGuid);
            // Fields of every type are selected. Only the item's own type table has a row with
            // this id, so the other types' columns come back null. Group and chain contribute no
            // columns.
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentDoc, ContentDocAttributes.DocPath);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentDoc, ContentDocAttributes.IsRepeat);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentText, ContentTextAttributes.Text);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentText, ContentTextAttributes.NoConfirmation);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentTemplate, ContentTemplateAttributes.PaperId);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentTemplate, ContentTemplateAttributes.TemplatePath);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentTemplate, ContentTemplateAttributes.UserImported);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentPaper, ContentPaperAttributes.PaperPath);
            sb += "      ," + ColumnName(DocGeneratorEntity.ContentEmail, ContentEmailAttributes.EmailText);
            // Selected only from schema "1.13" on, matching the create and save builders.
            if (Storage.IsSchemaCreated(DADocGeneratorSchema_1_0.c_name, "1.13"))
            {
                sb += "      ," + ColumnName(DocGeneratorEntity.ContentEmail, ContentEmailAttributes.EmailSubject);
            }
            sb += "FROM   " + TableName;
            // Rows from a type table with no base row carry null base columns. The WHERE clause
            // drops them, because a comparison with null is never true, and keeps only the
            // requested base row.
            sb += "FULL JOIN " + ContentDocTableName;
            sb += "       ON " + ColumnName(DocGeneratorEntity.ContentBase, StandardAttributes.Id) + "=" + ColumnName(DocGeneratorEntity.ContentDoc, StandardAttributes.Id);
            sb += "FULL JOIN " + ContentTextTableName;
            sb += "       ON " + ColumnName(DocGeneratorEntity.ContentBase, StandardAttributes.Id) + "=" + ColumnName(DocGeneratorEntity.ContentText, StandardAttributes.Id);
            sb += "FULL JOIN " + ContentGroupTableName;
            sb += "       ON " + ColumnName(DocGeneratorEntity.ContentBase, StandardAttributes.Id) + "=" + ColumnName(DocGeneratorEntity.ContentGroup, StandardAttributes.Id);
            sb += "FULL JOIN " + ContentPaperTableName;
            sb += "       ON " + ColumnName(DocGeneratorEntity.ContentBase, StandardAttributes.Id) + "=" + ColumnName(DocGeneratorEntity.ContentPaper, StandardAttributes.Id);
            sb += "FULL JOIN " + ContentTemplateTableName;
            sb += "       ON " + ColumnName(DocGeneratorEntity.ContentBase, StandardAttributes.Id) + "=" + ColumnName(DocGeneratorEntity.ContentTemplate, StandardAttributes.Id);
            sb += "FULL JOIN " + ContentChainTableName;
            sb += "       ON " + ColumnName(DocGeneratorEntity.ContentBase, StandardAttributes.Id) + "=" + ColumnName(DocGeneratorEntity.ContentChain, StandardAttributes.Id);
            sb += "FULL JOIN " + ContentEmailTableName;
            sb += "       ON " + ColumnName(DocGeneratorEntity.ContentBase, StandardAttributes.Id) + "=" + ColumnName(DocGeneratorEntity.ContentEmail, StandardAttributes.Id);
            // The id is passed as a parameter rather than concatenated into the text.
            sb += "WHERE " + ColumnName(DocGeneratorEntity.ContentBase, StandardAttributes.Id) + "=" + sb.FormatParam(id);
            // Items whose base row is flagged Deleted are not returned, so a soft-deleted item
            // loads nothing.
            sb += "  AND " + ColumnName(DocGeneratorEntity.ContentBase, TrackingAttributes.Deleted) + "=" + sb.FormatParam(false);
            return sb;
        }
        #endregion

        #region BuildSaveQuery
        /// <summary>
        /// Build the query to save the data in the back end store
        /// </summary>
        /// <param name="attributes">the attributes to use in the query</param>
        /// <returns>a database query builder object that needs to be filled in with values before execution can take place</returns>
        protected override QueryBuilder BuildSaveQuery(JCAttributeCollection attributes)
        {
            // build the query for the item
            QueryBuilder sb = Storage.CreateQueryBuilder();

            // Updates the base row and then, separated by ";", the item's type row, all in one
            // command text. ContentType is not in the SET list, so a save never changes an item's
            // type; the stored type row stays the one created for it.
            sb += "UPDATE " + TableName;
            // Every base column listed here is overwritten, so a null attribute value clears the
            // stored column.
            sb += "SET    " + ColumnName(ContentBaseAttributes.Name) + "=" + sb.FormatParam(attributes[ContentBaseAttributes.Name]);
            sb += "      ," + ColumnName(ContentBaseAttributes.Description) + "=" + sb.FormatParam(attributes[ContentBaseAttributes.Description]);
            sb += "      ," + ColumnName(ContentBaseAttributes.Library) + "=" + sb.FormatParam(attributes[ContentBaseAttributes.Library]);
            sb += "      ," + ColumnName(ContentBaseAttributes.Version) + "=" + sb.FormatParam(attributes[ContentBaseAttributes.Version]);
            sb += "      ," + ColumnName(ContentBaseAttributes.TutorialHelpId) + "=" + sb.FormatParam(attributes[ContentBaseAttributes.TutorialHelpId]);
            sb += "      ," + ColumnName(ContentBaseAttributes.LicenceCode) + "=" + sb.FormatParam(attributes[ContentBaseAttributes.LicenceCode]);
            sb += "      ," + ColumnName(ContentBaseAttributes.IsInactive) + "=" + sb.FormatParam(attributes[ContentBaseAttributes.IsInactive]);
            sb += "      ," + ColumnName(ContentBaseAttributes.UniqueGuid) + "=" + sb.FormatParam(attributes[ContentBaseAttributes.UniqueGuid]);
            // ModifiedBy is set only when present. Created, CreatedBy and Modified are not touched
            // by this statement.
            if (attributes[TrackingAttributes.ModifiedBy] != null)
            {
                sb += "      ," + ColumnName(TrackingAttributes.ModifiedBy) + "=" + sb.FormatParam(attributes[TrackingAttributes.ModifiedBy]);
            }
            // Both the base and type updates key on the same id, because create gives the two rows
            // one shared id.
            sb += "WHERE  " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(attributes[StandardAttributes.Id]);
            sb += ";";

            // Unboxing cast, so the attribute must hold a ContentType. Group and Chain have no
            // branch because their type rows hold only the id and the flag written at creation, so
            // for them only the base update runs.
            if ((ContentType)attributes[ContentBaseAttributes.ContentType] == ContentType.Doc)
            {
                sb += "UPDATE " + ContentDocTableName;
                sb += "SET    " + ColumnName(ContentDocAttributes.DocPath) + "=" + sb.FormatParam(attributes[ContentDocAttributes.DocPath]);
                sb += "      ," + ColumnName(ContentDocAttributes.IsRepeat) + "=" + sb.FormatParam(attributes[ContentDocAttributes.IsRepeat]);
                sb += "WHERE  " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(attributes[StandardAttributes.Id]);
            }
            else if ((ContentType)attributes[ContentBaseAttributes.ContentType] == ContentType.Text)
            {
                sb += "UPDATE " + ContentTextTableName;
                sb += "SET    " + ColumnName(ContentTextAttributes.Text) + "=" + sb.FormatParam(attributes[ContentTextAttributes.Text]);
                sb += "      ," + ColumnName(ContentTextAttributes.NoConfirmation) + "=" + sb.FormatParam(attributes[ContentTextAttributes.NoConfirmation]);
                sb += "WHERE  " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(attributes[StandardAttributes.Id]);
            }
            else if ((ContentType)attributes[ContentBaseAttributes.ContentType] == ContentType.Paper)
            {
                sb += "UPDATE " + ContentPaperTableName;
                sb += "SET    " + ColumnName(ContentPaperAttributes.PaperPath) + "=" + sb.FormatParam(attributes[ContentPaperAttributes.PaperPath]);
                sb += "WHERE  " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(attributes[StandardAttributes.Id]);
            }
            else if ((ContentType)attributes[ContentBaseAttributes.ContentType] == ContentType.Template)
            {
                sb += "UPDATE " + ContentTemplateTableName;
                sb += "SET    " + ColumnName(ContentTemplateAttributes.PaperId) + "=" + sb.FormatParam(attributes[ContentTemplateAttributes.PaperId]);
                sb += "      ," + ColumnName(ContentTemplateAttributes.TemplatePath) + "=" + sb.FormatParam(attributes[ContentTemplateAttributes.TemplatePath]);
                sb += "      ," + ColumnName(ContentTemplateAttributes.UserImported) + "=" + sb.FormatParam(attributes[ContentTemplateAttributes.UserImported]);
                sb += "WHERE  " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(attributes[StandardAttributes.Id]);
            }
            else if ((ContentType)attributes[ContentBaseAttributes.ContentType] == ContentType.Email)
            {
                // EmailSubject is only written once the schema has reached "1.13", matching the
                // check made when loading.
                sb += "UPDATE " + ContentEmailTableName;
                sb += "SET    " + ColumnName(ContentEmailAttributes.EmailText) + "=" + sb.FormatParam(attributes[ContentEmailAttributes.EmailText]);
                if (Storage.IsSchemaCreated(DADocGeneratorSchema_1_0.c_name, "1.13"))
                {
                    sb += "      ," + ColumnName(ContentEmailAttributes.EmailSubject) + "=" + sb.FormatParam(attributes[ContentEmailAttributes.EmailSubject]);
                }
                sb += "WHERE  " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(attributes[StandardAttributes.Id]);
            }
                
            return sb;
        }
        #endregion

        #region BuildDeleteQuery
        /// <summary>
        /// Build the query to delete the data from the back end store
        /// </summary>
        /// <param name="id">the id of the data element to be deleted from the back end store</param>
        /// <param name="deletedBy">user deleting record</param>
        /// <param name="hardDelete">is this a hard or soft delete.  whether the record is removed from the database or flaged as removed</param>
        /// <returns>a database query builder object that needs to be filled in with values before execution can take place</returns>
        protected override QueryBuilder BuildDeleteQuery(int id, string deletedBy = null, bool hardDelete = false)
        {
            // Marks or removes the item in all seven type tables, then appends the inherited
            // delete for the same id.
            QueryBuilder sb = Storage.CreateQueryBuilder();

            // With the default hardDelete of false, the type rows are flagged Deleted rather than
            // removed.
            if (!hardDelete)
            {
                // Each type table is updated for the id, since the item's type is not known here.
                // Only the table holding the item's row changes, and the other six updates affect
                // no rows.
                sb += "UPDATE " + ContentTextTableName;
                sb += "SET " + ColumnName(TrackingAttributes.Deleted) + "=" + sb.FormatParam(true);
                sb += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(id);
                sb += ";";

                sb += "UPDATE " + ContentDocTableName;
                sb += "SET " + ColumnName(TrackingAttributes.Deleted) + "=" + sb.FormatParam(true);
                sb += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(id);
                sb += ";";

                sb += "UPDATE " + ContentGroupTableName;
                sb += "SET " + ColumnName(TrackingAttributes.Deleted) + "=" + sb.FormatParam(true);
                sb += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(id);
                sb += ";";

                sb += "UPDATE " + ContentPaperTableName;
                sb += "SET " + ColumnName(TrackingAttributes.Deleted) + "=" + sb.FormatParam(true);
                sb += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(id);
                sb += ";";

                sb += "UPDATE " + ContentTemplateTableName;
                sb += "SET " + ColumnName(TrackingAttributes.Deleted) + "=" + sb.FormatParam(true);
                sb += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(id);
                sb += ";";

                sb += "UPDATE " + ContentChainTableName;
                sb += "SET " + ColumnName(TrackingAttributes.Deleted) + "=" + sb.FormatParam(true);
                sb += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(id);
                sb += ";";

                sb += "UPDATE " + ContentEmailTableName;
                sb += "SET " + ColumnName(TrackingAttributes.Deleted) + "=" + sb.FormatParam(true);
                sb += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(id);
                sb += ";";
            }
            else
            {
                // A hard delete removes the id from every type table; as with soft delete, only
                // one of these statements finds a row.
                sb += "DELETE FROM " + ContentTextTableName;
                sb += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(id);
                sb += ";";

                sb += "DELETE FROM " + ContentDocTableName;
                sb += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(id);
                sb += ";";

                sb += "DELETE FROM " + ContentGroupTableName;
                sb += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(id);
                sb += ";";

                sb += "DELETE FROM " + ContentPaperTableName;
                sb += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(id);
                sb += ";";

                sb += "DELETE FROM " + ContentTemplateTableName;
                sb += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(id);
                sb += ";";

                sb += "DELETE FROM " + ContentChainTableName;
                sb += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(id);
                sb += ";";

                sb += "DELETE FROM " + ContentEmailTableName;
                sb += "WHERE " + ColumnName(StandardAttributes.Id) + "=" + sb.FormatParam(id);
                sb += ";";
            }
            // Appends the inherited implementation's query for the same id after the type
            // statements. deletedBy is used only there, since none of the type statements above
            // record it.
            sb += base.BuildDeleteQuery(id, deletedBy, hardDelete);

            return sb;
        }
        #endregion

        #region Log
        /// <summary>
        /// Created on first access with a fixed logger name and cached in m_logger for later calls.
        /// </summary>
        private Logger Log
        {
            get
            {
                    
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DAContentBase");

                return m_logger;
            }
        }
        #endregion
    }
}
