/*
 * Reads and writes the corporation-info index table as rows left-joined to the actor table.
 * BuildFromTableQuery supplies the shared FROM clause. The three BuildLoadQuery overloads share
 * one select list: every table column, five actor columns, and three list labels that
 * BuildLocalizableStringQuery resolves from id columns in the language given to the constructor.
 * Each of those eight derived values is aliased to a corporation-info attribute. The overloads
 * differ only in their WHERE clause. Before saving or creating, the same eight attributes are set
 * to null and the base class builds the statement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects.IndexedData.Corpo;

namespace OBVATO.Core.DataAccess
{
    internal class DAIndexedCorporationInfo : DAIndexedDataBase
    {
        //---------------------------------------------
        // private members
        //---------------------------------------------
        private String m_Language;
        /// <summary>
        /// Filled on the first read of Log.
        /// </summary>
        private Logger m_logger;

        #region public DAIndexedCorporationInfo(DbStorage storage, string language)
        /// <summary>
        /// Binds the base accessor to the CorporationInfo entity. The language is stored for the
        /// label subqueries.
        /// </summary>
        public DAIndexedCorporationInfo(DbStorage storage, string language)
            : base(IndexedDataEntity.CorporationInfo, storage)
        {
            // Kept for the life of the accessor. Every label subquery matches string rows in this
            // language only.
            m_Language = language;
        }
        #endregion

        #region public Status DeleteIndexes()
        /// <summary>
        /// Runs the DeleteCorporationInfoIndexes resource text as a single non-query and returns
        /// the Status from ExecuteNonQuery. CreateIndexes below follows the same pattern with the
        /// create resource text.
        /// </summary>
        public Status DeleteIndexes()
        {
            QueryBuilder builder = Storage.CreateQueryBuilder();
            builder += DAIndexedCorporationInfoRes.DeleteCorporationInfoIndexes;
            return ExecuteNonQuery(builder);
        }
        #endregion

        #region public Status CreateIndexes()
        public Status CreateIndexes()
        {
            QueryBuilder builder = Storage.CreateQueryBuilder();
            builder += DAIndexedCorporationInfoRes.CreateCorporationInfoIndexes;
            return ExecuteNonQuery(builder);
        }
        #endregion
        

        #region override public string BuildFromTableQuery(QueryBuilder queryBuilder)
        /// <summary>
        /// Produces "&lt;this table&gt; LEFT JOIN &lt;actor table&gt; ON &lt;actor id column&gt; =
        /// &lt;this table's actor id column&gt;". With a LEFT JOIN, corporation rows whose actor id
        /// matches no actor are still returned, and their five actor columns come back null. All
        /// three load queries use this clause.
        /// </summary>
        public override string BuildFromTableQuery(QueryBuilder queryBuilder)
        {
            StringBuilder query = new StringBuilder();
            query.Append(TableName);
            query.Append(" LEFT JOIN   "
                + Storage.TableName(IndexedDataEntity.Actor) + " ON "
                + ColumnName(IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + ColumnName(TableName, IndexedCorporationInfoAttributes.ActorId)
                );

            return query.ToString();
        }
        #endregion

        #region public override string ColumnName(Enum entity, Enum attribute)
        /// <summary>
        /// Resolves an attribute to a column name for any entity. A null entity gives the base
        /// class's unqualified name. An entity that maps to this table goes through the
        /// table-qualified overload. Any other entity is resolved through that entity's own
        /// attribute mapper. For example, (Actor, IndexedActorAttributes.Name) gives "&lt;actor
        /// table&gt;.&lt;mapped name column&gt;". The join and the actor select items depend on
        /// that last branch.
        /// </summary>
        public override string ColumnName(Enum entity, Enum attribute)
        {
            if (entity != null)
            {
                string tableName = Storage.TableName(entity);
                // Compares table names, not enum values, so any entity stored in this same table
                // uses this accessor's own mapping.
                if (tableName == TableName)
                {
                    return ColumnName(TableName ,attribute);
                }
                else
                {
                    // Asks the storage for the other entity's mapper. The attribute must belong to
                    // that entity's enum, not this one's.
                    StorageAttributesMapper attributesMapper = Storage.GetAttributesMapping(entity);
                    return tableName + "." + attributesMapper.Get(attribute);
                }
            }
            else
            {
                return ColumnName(attribute);
            }
        }

        #endregion

        //---------------------------------------------
        // overriden protected methods
        //---------------------------------------------
        #region override protected QueryBuilder BuildLoadQuery(ICriteria criteria)
        protected override QueryBuilder BuildLoadQuery(ICriteria criteria)
        {
            // Each actor value and label is aliased to a corporation-info attribute's column name.
            // BuildSaveQuery and BuildCreateQuery null exactly these eight attributes.
            QueryBuilder builder = Storage.CreateQueryBuilder();
            builder += "SELECT " 
                      + TableName + ".*"
                      + ", " + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + ColumnName(IndexedCorporationInfoAttributes.ActorName)
                      + ", " + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Start) + " AS " + ColumnName(IndexedCorporationInfoAttributes.ActorStart)
					  + ", " + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.End) + " AS " + ColumnName(IndexedCorporationInfoAttributes.ActorEnd)
					  + ", " + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.City) + " AS " + ColumnName(IndexedCorporationInfoAttributes.ActorCity)
					  + ", " + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.IsRestricted) + " AS " + ColumnName(IndexedCorporationInfoAttributes.ActorIsRestricted)
                      + ", " + BuildLocalizableStringQuery(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.LegalFormId, "corpo_legal_form") + " AS " + ColumnName(IndexedCorporationInfoAttributes.LegalFormValue)
                      + ", " + BuildLocalizableStringQuery(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.CurrentLegalSystemId, "corpo_legal_system") + " AS " + ColumnName(IndexedCorporationInfoAttributes.CurrentLegalSystemValue)
					  + ", " + BuildLocalizableStringQuery(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.IntialLegalSystemId, "corpo_legal_system") + " AS " + ColumnName(IndexedCorporationInfoAttributes.IntialLegalSystemValue);
            builder += " FROM " + BuildFromTableQuery(builder);
            builder += " WHERE ";
            // Deleted rows are filtered out only when this table has a Deleted column. Otherwise
            // the WHERE clause starts directly with the criteria.
            if (HasColumn(TrackingAttributes.Deleted))
            {
                builder += ColumnName(TrackingAttributes.Deleted) + "=" + builder.FormatParam(false) + " AND ";
            }
            // The criteria renders itself with this accessor as the name resolver, so its columns
            // go through the ColumnName overrides here. The parentheses keep an OR inside the
            // criteria grouped. For example, the result is "deleted filter AND (a OR b)", not
            // "(deleted filter AND a) OR b".
            builder += "(" + criteria.ToString(this) + ")";

            return builder;
        }

        #endregion

        #region protected override QueryBuilder BuildLoadQuery(int id)
        /// <summary>
        /// Loads one row by id. Unlike the criteria overload, it adds no deleted filter, so it
        /// matches the id whatever the row's deleted flag is.
        /// </summary>
        protected override QueryBuilder BuildLoadQuery(int id)
        {
            QueryBuilder builder = Storage.CreateQueryBuilder();
            builder += "SELECT " 
                      + TableName + ".*"
                      + ", " + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + ColumnName(IndexedCorporationInfoAttributes.ActorName)
                      + ", " + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Start) + " AS " + ColumnName(IndexedCorporationInfoAttributes.ActorStart)
					  + ", " + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.End) + " AS " + ColumnName(IndexedCorporationInfoAttributes.ActorEnd)
					  + ", " + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.City) + " AS " + ColumnName(IndexedCorporationInfoAttributes.ActorCity)
					  + ", " + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.IsRestricted) + " AS " + ColumnName(IndexedCorporationInfoAttributes.ActorIsRestricted)
                      + ", " + BuildLocalizableStringQuery(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.LegalFormId, "corpo_legal_form") + " AS " + ColumnName(IndexedCorporationInfoAttributes.LegalFormValue)
                      + ", " + BuildLocalizableStringQuery(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.CurrentLegalSystemId, "corpo_legal_system") + " AS " + ColumnName(IndexedCorporationInfoAttributes.CurrentLegalSystemValue)
					  + ", " + BuildLocalizableStringQuery(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.IntialLegalSystemId, "corpo_legal_system") + " AS " + ColumnName(IndexedCorporationInfoAttributes.IntialLegalSystemValue);
            builder += "FROM   " + BuildFromTableQuery(builder);
            // The id column is qualified with this table's name so that it refers to this table,
            // not the joined actor table, which has its own Id attribute in the ON clause.
            builder += "WHERE " + ColumnName(TableName ,StandardAttributes.Id) + "=" + builder.FormatParam(id);

            return builder;
        }

        #endregion

        #region override protected QueryBuilder BuildLoadQuery(JCAttributeCollection filter)
        /// <summary>
        /// Matches rows where every attribute in filter equals its value, with the conditions
        /// joined by AND. For example, two pairs give "&lt;column 1&gt;=&lt;value 1&gt; AND
        /// &lt;column 2&gt;=&lt;value 2&gt;". Unlike the criteria overload, no deleted filter is
        /// added.
        /// </summary>
        protected override QueryBuilder BuildLoadQuery(JCAttributeCollection filter)
        {
            QueryBuilder builder = Storage.CreateQueryBuilder();
            builder += "SELECT " 
                      + TableName + ".*"
                      + ", " + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + ColumnName(IndexedCorporationInfoAttributes.ActorName)
                      + ", " + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.Start) + " AS " + ColumnName(IndexedCorporationInfoAttributes.ActorStart)
					  + ", " + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.End) + " AS " + ColumnName(IndexedCorporationInfoAttributes.ActorEnd)
					  + ", " + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.City) + " AS " + ColumnName(IndexedCorporationInfoAttributes.ActorCity)
					  + ", " + ColumnName(IndexedDataEntity.Actor, IndexedActorAttributes.IsRestricted) + " AS " + ColumnName(IndexedCorporationInfoAttributes.ActorIsRestricted)
                      + ", " + BuildLocalizableStringQuery(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.LegalFormId, "corpo_legal_form") + " AS " + ColumnName(IndexedCorporationInfoAttributes.LegalFormValue)
                      + ", " + BuildLocalizableStringQuery(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.CurrentLegalSystemId, "corpo_legal_system") + " AS " + ColumnName(IndexedCorporationInfoAttributes.CurrentLegalSystemValue)
					  + ", " + BuildLocalizableStringQuery(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.IntialLegalSystemId, "corpo_legal_system") + " AS " + ColumnName(IndexedCorporationInfoAttributes.IntialLegalSystemValue);
            builder += "FROM   " + BuildFromTableQuery(builder);
            builder += "WHERE ";
            // Keeps AND from being written before the first condition.
            bool first = true;
            foreach ( KeyValuePair<Enum, object> pair in filter)
            {
                if (!first)
                {
                    builder += " AND ";
                }
                builder += ColumnName(pair.Key)  + "=" + builder.FormatParam(pair.Value);
                first = false;
            }

            return builder;
        }

        #endregion
        
        #region override protected QueryBuilder BuildSaveQuery(JCAttributeCollection attributes)
        /// <summary>
        /// The eight attributes nulled here are the values the load queries compute from the actor
        /// join and the label subqueries, not columns stored in this table. They are cleared before
        /// the base class builds the save statement. Keep this list, BuildCreateQuery's list and
        /// the select lists in step.
        /// </summary>
        protected override QueryBuilder BuildSaveQuery(JCAttributeCollection attributes)
        {
            attributes[IndexedCorporationInfoAttributes.ActorName] = null;
            attributes[IndexedCorporationInfoAttributes.ActorStart] = null;
			attributes[IndexedCorporationInfoAttributes.ActorEnd] = null;
			attributes[IndexedCorporationInfoAttributes.ActorCity] = null;
			attributes[IndexedCorporationInfoAttributes.ActorIsRestricted] = null;
            attributes[IndexedCorporationInfoAttributes.LegalFormValue] = null;
            attributes[IndexedCorporationInfoAttributes.CurrentLegalSystemValue] = null;
			attributes[IndexedCorporationInfoAttributes.IntialLegalSystemValue] = null;
            return base.BuildSaveQuery(attributes);
        }

        #endregion

        #region override protected QueryBuilder BuildCreateQuery(JCAttributeCollection attributes)
        /// <summary>
        /// Clears the same eight derived attributes as BuildSaveQuery before the base class builds
        /// the create statement.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery(JCAttributeCollection attributes)
        {
            attributes[IndexedCorporationInfoAttributes.ActorName] = null;
            attributes[IndexedCorporationInfoAttributes.ActorStart] = null;
			attributes[IndexedCorporationInfoAttributes.ActorEnd] = null;
			attributes[IndexedCorporationInfoAttributes.ActorCity] = null;
			attributes[IndexedCorporationInfoAttributes.ActorIsRestricted] = null;
            attributes[IndexedCorporationInfoAttributes.LegalFormValue] = null;
            attributes[IndexedCorporationInfoAttributes.CurrentLegalSystemValue] = null;
            attributes[IndexedCorporationInfoAttributes.IntialLegalSystemValue] = null;
            return base.BuildCreateQuery(attributes);
        }

        #endregion

        //---------------------------------------------
        // protected methods
        //---------------------------------------------
        #region protected string BuildLocalizableStringQuery(Enum entity, Enum attribute, string listType)
        protected string BuildLocalizableStringQuery( Enum entity, Enum attribute, string listType)
        {
            // Builds a scalar subquery that turns a list id column into its text. A negative id is
            // looked up in the system string table (alias sst). Zero or a positive id is looked up
            // in the user string table (alias ust). Both lookups filter on listType, the
            // constructor's language and not deleted. For example, a LegalFormId of -3 reads the
            // system string with type corpo_legal_form and id -3, while 7 reads the user string
            // with id 7. A null id fails the < 0 test, takes the ELSE branch and matches no row,
            // so the label is null.
            QueryBuilder builder = Storage.CreateQueryBuilder();
			builder += "(SELECT CASE WHEN " + ColumnName(entity, attribute) + " < 0";
			builder += "THEN (SELECT ";
			// The third argument names the alias given to the table in the FROM line below. Each
			// branch can return at most one row for a given type, id and language, because a
			// scalar subquery in a select list cannot yield more.
			builder += "      " + ColumnName(ListEntity.SystemString, SystemStringAttributes.Value, "sst");
			builder += "        FROM " + Storage.TableName(ListEntity.SystemString) + " sst";
			builder += "       WHERE " + ColumnName(ListEntity.SystemString, SystemStringAttributes.Type, "sst") + " = " + builder.FormatParam(listType);
			// Correlates the subquery with the outer row. ColumnName(entity, attribute) qualifies
			// the id column with the outer entity's table.
			builder += "         AND " + ColumnName(ListEntity.SystemString, SystemStringAttributes.StringId, "sst") + " = " + ColumnName(entity, attribute);
			builder += "         AND " + ColumnName(ListEntity.SystemString, SystemStringAttributes.Language, "sst") + " = " + builder.FormatParam(m_Language);
			builder += "         AND " + ColumnName(ListEntity.SystemString, TrackingAttributes.Deleted, "sst") + " = " + builder.FormatParam(false) + " )";
			// The user-string branch mirrors the system-string one, using the ust alias and the
			// user string attributes.
			builder += "ELSE (SELECT ";
			builder += "      " + ColumnName(ListEntity.UserString, UserStringAttributes.Value, "ust");
			builder += "        FROM " + Storage.TableName(ListEntity.UserString) + " ust";
			builder += "       WHERE " + ColumnName(ListEntity.UserString, UserStringAttributes.Type, "ust") + " = " + builder.FormatParam(listType);
			builder += "         AND " + ColumnName(ListEntity.UserString, UserStringAttributes.StringId, "ust") + " = " + ColumnName(entity, attribute);
			builder += "         AND " + ColumnName(ListEntity.UserString, UserStringAttributes.Language, "ust") + " = " + builder.FormatParam(m_Language);
			builder += "         AND " + ColumnName(ListEntity.UserString, TrackingAttributes.Deleted, "ust") + " = " + builder.FormatParam(false) + " )";
			builder += "END)";
			// Any trailing semicolons are trimmed because the text is embedded as a column
			// expression in another statement's select list, not run on its own.
			return builder.CommandText.TrimEnd(';');
		}
		#endregion

		#region private Logger Log {get;}
		private Logger Log
        {
            get
            {
                // The first read fetches the logger named after this class. Later reads return the
                // cached one.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedCorporationInfo");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
