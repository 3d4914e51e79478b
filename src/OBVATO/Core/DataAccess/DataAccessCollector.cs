/*
 * Abstract base for report and list data access that builds SQL text with a QueryBuilder obtained
 * from Storage and runs it on the storage's commands. Subclasses supply BuildLoadQuery and usually
 * BuildVirtualTableQuery, the FROM source that the id, index and sync-filter queries wrap.
 * Criteria are rendered through AppendWhereCriteria, and sorting and paging through
 * AppendSortExpression and AppendOffsetLimit. The executors GetIds, GetDistinct and DoLoad each
 * prefix a PostgreSQL work_mem setting when Storage.WorkMemInKB is positive. Load wraps DoLoad so
 * that exceptions are logged and returned as a Status instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Data;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Report-side data access that maps row columns into JCAttributeCollection objects and
	/// composes the SQL fragments the subclasses need.
	/// </summary>
	public abstract class DataAccessCollector : DataAccessReadOnly
	{
		/// <summary>
		/// Created on first use by the Log property.
		/// </summary>
		private Logger m_logger = null;
		/// <summary>
		/// Subclasses return the row-loading query; BuildGetIndexesQuery calls it with offset 0 and
		/// limit 0, values for which AppendOffsetLimit adds no LIMIT or OFFSET.
		/// </summary>
		public abstract QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0);

		public DataAccessCollector(DbStorage storage, string aliasPrefix, Type attributeType)
			: base(storage, aliasPrefix, attributeType)
		{
			// Maps the standard Id attribute to the prefixed column, so a prefix "act" gives
			// "act_id".
			AttributeMappings.AddMapping(StandardAttributes.Id, aliasPrefix + "_id");
			// Runs after the Id mapping, so both sets of mappings are in AttributeMappings before
			// any load.
			ConstructMappings("base", typeof(BaseReportAttributes));
		}

		/// <summary>
		/// Uses this instance's AttributeMappings; rows is null when the query returns nothing or
		/// when loading fails.
		/// </summary>
		public virtual Status Load(QueryBuilder query, out List<JCAttributeCollection> rows)
		{
			return Load(query, AttributeMappings, out rows);
		}

		/// <summary>
		/// Default has no count query; subclasses override it when they support counting.
		/// </summary>
		public virtual QueryBuilder BuildCountQuery(ICriteria criteria)
		{
			return null;
		}

		/// <summary>
		/// Default has no attribute query; subclasses override it to select specific attributes.
		/// </summary>
		public virtual QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{ 
			return null;
		}

		/// <summary>
		/// If a subclass does not override this, the null concatenates as an empty string, so the
		/// id and sync-filter queries end in a bare "FROM ".
		/// </summary>
		public virtual string BuildVirtualTableQuery()
		{
			return null;
		}

		/// <summary>
		/// DISTINCT is on by default so that ids repeated by joins in the virtual table come back
		/// once.
		/// </summary>
		public virtual QueryBuilder BuildGetIdsQuery(Enum entity, Enum idAttributes, string alias = null, ICriteria criteria = null, bool selectDistinct = true)
		{
			QueryBuilder query = Storage.CreateQueryBuilder();
			query += (selectDistinct ? "SELECT DISTINCT " : "SELECT ") + Column(alias, entity, idAttributes);
			query += "FROM " + BuildVirtualTableQuery();
			AppendWhereCriteria(query, criteria);
			return query;
		}

		/// <summary>
		/// Unlike the other overload, alias here names the output column of the literal expression,
		/// not a table.
		/// </summary>
		public virtual QueryBuilder BuildGetIdsQuery(Litteral litteralAttributes, string alias = null, ICriteria criteria = null, bool selectDistinct = true)
		{
			QueryBuilder query = Storage.CreateQueryBuilder();
			query += selectDistinct ? "SELECT DISTINCT " : "SELECT ";
			query += litteralAttributes.ToString();
			if (!String.IsNullOrEmpty(alias))
			{
				query += " AS " + alias;
			}
			query += "FROM " + BuildVirtualTableQuery();
			AppendWhereCriteria(query, criteria);
			return query;
		}

		/// <summary>
		/// Returns the zero-based positions, within the sorted list defined by listCriteria, of the
		/// rows that match selectionCriteria. ROW_NUMBER yields 1, 2, 3 and subtracting 1 gives 0,
		/// 1, 2; if the selection matches the second and third rows the result is 1 and 2.
		/// </summary>
		public virtual QueryBuilder BuildGetIndexesQuery(SortDescriptor sortDescriptor, ICriteria selectionCriteria, ICriteria listCriteria, string alias = null)
		{
			QueryBuilder sqlCommand = Storage.CreateQueryBuilder();

			sqlCommand += "SELECT rows_outer.row_index FROM (";
			sqlCommand += "SELECT *, ROW_NUMBER() OVER (";

			// With a null or empty sort descriptor this writes nothing, leaving OVER () with no
			// ordering.
			AppendSortExpression(sqlCommand, alias, sortDescriptor);
			sqlCommand += " ) - 1 AS row_index FROM (";

			// Offset and limit of zero make every listed row receive a number.
			sqlCommand += BuildLoadQuery(listCriteria, sortDescriptor, 0, 0);

			sqlCommand += ") rows_inner) rows_outer";

			// Filtering on rows_outer happens after numbering, so the indexes stay relative to the
			// whole list and not to the selection.
			if (selectionCriteria != null && !selectionCriteria.IsEmpty)
			{
				sqlCommand += "WHERE";
				sqlCommand += selectionCriteria.ToString(this);
			}
			return sqlCommand;
		}

		/// <summary>
		/// Null query yields an empty list; NULL values are skipped. Unlike Load, database
		/// exceptions propagate to the caller.
		/// </summary>
		public virtual List<int> GetIds(QueryBuilder query)
		{
			List<int> ids = new List<int>();
			if (query == null)
			{
				return ids;
			}
			using (DbCommand cmd = Storage.CreateCommand())
			{
				cmd.CommandType = CommandType.Text;
				// A value of 4096 gives "SET work_mem = 4096;" followed by the query; PostgreSQL
				// reads a unitless work_mem as kilobytes.
				cmd.CommandText = Storage.WorkMemInKB > 0 ? String.Format("SET work_mem = {0};{1}", Storage.WorkMemInKB, query.CommandText) : query.CommandText;

				using (DbDataReader reader = cmd.ExecuteReader())
				{
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							// Only the first column of each row is read.
							object value = reader[0];
							if (!(value is DBNull))
							{
								int id = 0;
								if (value is int)
								{
									id = (int)value;
								}
								else
								{
									// Non-int values such as a long 42 become 42; values outside
									// the int range make Convert.ToInt32 throw OverflowException.
									id = Convert.ToInt32(value);
								}
								ids.Add(id);
							}
						}
					}
				}
			}
			return ids;
		}

		/// <summary>
		/// Reads the first column of each row and converts it with CastTo&lt;DT&gt;, skipping
		/// NULLs; duplicates are removed only if the query itself is DISTINCT.
		/// </summary>
		public virtual List<DT> GetDistinct<DT>(QueryBuilder query)
		{
			List<DT> dt = new List<DT>();
			DbCommand cmd = Storage.CreateCommand();
			cmd.CommandType = CommandType.Text;
			cmd.CommandText = Storage.WorkMemInKB > 0 ? String.Format("SET work_mem = {0};{1}", Storage.WorkMemInKB, query.CommandText) : query.CommandText;
			using (DbDataReader reader = cmd.ExecuteReader())
			{
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						object value = reader[0];
						if (!(value is DBNull))
						{
							dt.Add(value.CastTo<DT>());
						}
					}
				}
			}
			return dt;
		}

		/// <summary>
		/// Builds a single aggregate row holding, for each filter column, the array of distinct
		/// values found among the rows that match criteria. attributesAdded is shared across all
		/// AddFilterColumn calls so that commas and de-duplication work across the whole SELECT
		/// list.
		/// </summary>
		public virtual QueryBuilder BuildQueryForSyncFilters(ICriteria criteria, FilterCollection filters)
		{
			HashSet<Enum> attributesAdded = new HashSet<Enum>();
			// Select clause
			QueryBuilder query = Storage.CreateQueryBuilder();
			query += "SELECT ";
			foreach (IFilter filter in filters)
			{
				// Date-range filters, filters without an attribute and editable MultiFilters
				// contribute no column.
				if (!(filter is DateRangeFilter) && !(filter is MultiDateRangeFilter) && filter.Attribute != null)
				{
					if (!(filter is MultiFilter mf && mf.IsEditable))
					{
						AddFilterColumn(query, filter, filter.Entity, filter.Attribute, attributesAdded, filter.AsAlias, filter.TableAlias);

						// The extra column uses AsAliasOnEmpty, then the filter's alias, then
						// AttributeOnEmpty as its key; if AsAliasOnEmpty is null and
						// filter.AsAlias is set, the key equals the first column's and
						// AddFilterColumn skips it.
						if (filter is MultiFilter multiFilter && multiFilter.AllowEmptyItem && multiFilter.AttributeOnEmpty != null)
						{
							AddFilterColumn(query, filter, filter.Entity, multiFilter.AttributeOnEmpty, attributesAdded, multiFilter.AsAliasOnEmpty ?? filter.AsAlias, filter.TableAlias, true);
						}
					}
				}
			}
			// From clause
			query += "FROM " + BuildVirtualTableQuery();
			// Where clause
			AppendWhereCriteria(query, criteria);
			return query;
		}

		/// <summary>
		/// Appends one aggregated column to the SELECT list, keyed by asAlias or else attribute. A
		/// key already in attributesAdded is ignored. A comma is written only after something has
		/// been added, so the set must start empty for each query.
		/// </summary>
		protected virtual void AddFilterColumn(QueryBuilder queryBuilder, IFilter filter, Enum entity, Enum attribute, HashSet<Enum> attributesAdded, Enum asAlias = null, string tableAlias = null, bool isEmptyFilterAttribute = false)
		{
			if (attributesAdded.Contains(asAlias ?? attribute))
			{
				return;
			}
			if (attributesAdded.Count > 0)
			{
				queryBuilder += ",";
			}
			string attr = "";
			string alias = "";
			// A MultiFilter literal expression replaces the column; with no entity the column is
			// unqualified.
			if (filter is MultiFilter mtf && mtf.AttributeLitteral != null)
			{
				attr = (filter as MultiFilter).AttributeLitteral.ToString();
			}
			else
			{
				attr = entity == null ? Column(attribute) : Column(tableAlias, entity, attribute);
			}

			// A literal alias on a MultiFilter overrides the alias derived from asAlias or
			// attribute.
			if (filter is MultiFilter multiFilter && !String.IsNullOrEmpty(multiFilter.AttributeLitteralAlias))
			{
				alias = (filter as MultiFilter).AttributeLitteralAlias;
			}
			else
			{
				alias = Column(asAlias ?? attribute);
			}
			// These filters hold integer arrays. The normal case aggregates the arrays across rows
			// with array_cat_agg, after COALESCE turns a NULL array into ARRAY[NULL::integer], so
			// rows without a value still contribute an element; the result then passes through
			// Array_distinct.
			if (filter is IntArrayOVERLAPFilter || filter is IntArrayOVERLAPTreeViewFilter)
			{
				if (isEmptyFilterAttribute)
				{
					// Each array is joined with ';' into one string, so {3,7} becomes '3;7', and
					// the distinct strings are aggregated.
					queryBuilder += "Array_agg(DISTINCT array_to_string(" + attr + ", ';')) :: Text[] " + " AS "+ alias;
				}
				else
				{
					queryBuilder += "Array_distinct(array_cat_agg(DISTINCT COALESCE(" + attr + ", ARRAY[NULL::integer]))) :: Text[] " + " AS "+ alias;
				}
			}
			else
			{
				// Every branch casts to text[], so all filter columns share one element type.
				queryBuilder += "Array_agg(DISTINCT " + attr + ") :: Text[] " + " AS " + alias;
			}
			// The key is recorded only after the column text is appended, which makes the comma
			// check above correct for the next call.
			attributesAdded.Add(asAlias ?? attribute);
		}

		/// <summary>
		/// Comes from the current thread culture, so a culture of fr-CA gives "fr".
		/// </summary>
		public string LanguageCode
		{
			get
			{
				return CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
			}
		}

		/// <summary>
		/// rows stays null, not empty, when the reader has no rows. Each record gets a fresh
		/// collection from the mapper, which ReadRecord fills. Exceptions propagate; the private
		/// Load catches them.
		/// </summary>
		internal virtual void DoLoad(QueryBuilder query, StorageAttributesMapper attributeMappings, out List<JCAttributeCollection> rows)
		{
			using (DbCommand cmd = Storage.CreateCommand())
			{
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = Storage.WorkMemInKB > 0 ? String.Format("SET work_mem = {0};{1}", Storage.WorkMemInKB, query.CommandText): query.CommandText;
				rows = null;
				using (DbDataReader reader = cmd.ExecuteReader())
				{
					if (reader.HasRows)
					{
						rows = new List<JCAttributeCollection>();
						while (reader.Read())
						{
							JCAttributeCollection row = attributeMappings.BuildAttributeCollection();
							ReadRecord(reader, attributeMappings, row);
							rows.Add(row);
						}
					}
				}
			}
		}

		/// <summary>
		/// ObjectFromId values that arrive as another numeric type, such as long or decimal, are
		/// converted to int; every other case is handled by the base class.
		/// </summary>
		public override object ToAttribute(Enum attribute, object value)
		{
			if ((attribute is StandardAttributes) && ((StandardAttributes)attribute == StandardAttributes.ObjectFromId) && !(value is int))
			{
				return Convert.ToInt32(value);
			}
			return base.ToAttribute(attribute, value);
		}

		/// <summary>
		/// Returns a parenthesized subquery for use as a select-list column. It yields the array of
		/// keyword keys linked to the row whose id matches linkObjectEntity, limited to the given
		/// class and group and to links that are not deleted. Ordering by link id keeps the array
		/// order stable from one run to the next.
		/// </summary>
		protected string BuildKeywordsQuery(int classId, int groupId, Enum reportAttribute, Enum linkObjectEntity)
		{
			QueryBuilder query = Storage.CreateQueryBuilder();
			query += "(SELECT ";
			query += "       ARRAY(";
			query += "           SELECT " + Column("kwd", ListEntity.Keyword, KeywordAttributes.Key);
			query += "           FROM " + TableName(ListEntity.Keyword) + " kwd";
			query += "           JOIN " + TableName(ListEntity.KeywordLink) + " kwdl";
			query += "                   ON " + Column("kwdl", ListEntity.KeywordLink, KeywordLinkAttributes.KeywordId);
			query += "                      = " + Column("kwd", ListEntity.Keyword, StandardAttributes.Id);
			query += "           WHERE " + Column("kwdl", ListEntity.KeywordLink, KeywordLinkAttributes.ObjectId);
			query += "                 = " + Column(linkObjectEntity, StandardAttributes.Id, true);
			query += "                 AND " + Column("kwdl", ListEntity.KeywordLink, KeywordLinkAttributes.ObjectClassId);
			query += "                 = " + query.FormatParam(classId, false);
			query += "                 AND " + Column("kwdl", ListEntity.KeywordLink, KeywordLinkAttributes.GroupId);
			query += "                 = " + query.FormatParam(groupId, false);
			query += "                 AND " + Column("kwdl", ListEntity.KeywordLink, TrackingAttributes.Deleted);
			query += "                 = " + query.FormatParam(false, false);
			query += "           ORDER BY " + Column("kwdl", ListEntity.KeywordLink, StandardAttributes.Id);
			query += "       )";
			query += ")" + As(reportAttribute);
			// Trailing semicolons are removed so the fragment can be embedded in a larger
			// statement.
			return query.CommandText.TrimEnd(new[] {';'});
		}

		/// <summary>
		/// Subquery column holding the SystemIds of property definitions that can be filtered and
		/// whose boolean value is true and not deleted for the linked object; with no ORDER BY, the
		/// element order is not fixed.
		/// </summary>
		protected string BuildPropertiesQuery(int classId, Enum reportAttribute, Enum linkObjectEntity)
		{
			QueryBuilder query = Storage.CreateQueryBuilder();
			query += "(SELECT ";
			query += "       ARRAY(";
			query += "           SELECT " + Column("propd", BusinessEntity.BusinessObjectPropertyDef, BusinessObjectPropertyDefAttributes.SystemId);
			query += "           FROM " + TableName(BusinessEntity.BusinessObjectProperty) + " prop";
			query += "           JOIN " + TableName(BusinessEntity.BusinessObjectPropertyDef) + " propd";
			query += "                   ON " + Column("propd", BusinessEntity.BusinessObjectPropertyDef, StandardAttributes.Id);
			query += "                      = " + Column("prop", BusinessEntity.BusinessObjectProperty, BusinessObjectPropertyAttributes.DefinitionId);
			query += "           WHERE " + Column("prop", BusinessEntity.BusinessObjectProperty, BusinessObjectPropertyAttributes.ObjectId);
			query += "                 = " + Column(linkObjectEntity, StandardAttributes.Id, true);
			query += "                 AND " + Column("prop", BusinessEntity.BusinessObjectProperty, BusinessObjectPropertyAttributes.ObjectClassId);
			query += "                 = " + query.FormatParam(classId, false);
			query += "                 AND " + Column("propd", BusinessEntity.BusinessObjectPropertyDef, BusinessObjectPropertyDefAttributes.CanBeFiltered);
			query += "                 = " + query.FormatParam(true, false);
			query += "                 AND " + Column("prop", BusinessEntity.BusinessObjectProperty, BusinessObjectPropertyAttributes.BoolValue);
			query += "                 = " + query.FormatParam(true, false);
			query += "                 AND " + Column("prop", BusinessEntity.BusinessObjectProperty, TrackingAttributes.Deleted);
			query += "                 = " + query.FormatParam(false, false);
			query += "       )";
			query += ")" + As(reportAttribute);
			return query.CommandText.TrimEnd(new[] { ';' });
		}

		/// <summary>
		/// Each entry supplies entity, attribute, order and null placement. A null entity produces
		/// an unqualified column. For example, two entries (null, A, Ascending, NullsLast) and (E,
		/// B, Descending, Default) give "ORDER BY A ASC NULLS LAST , alias-qualified B DESC".
		/// </summary>
		protected void AppendSortExpression(QueryBuilder queryBuilder, string entityAlias, SortDescriptor sortDescriptor)
		{
			if (sortDescriptor != null && sortDescriptor.Count > 0)
			{
				queryBuilder += "ORDER BY";
				for (int i = 0; i < sortDescriptor.Count; i++)
				{
					if (i > 0)
					{
						queryBuilder += ",";
					}
					if (sortDescriptor[i].Item1 != null)
					{
						queryBuilder += Column(entityAlias, sortDescriptor[i].Item1, sortDescriptor[i].Item2) + " " + GetOrder(sortDescriptor[i].Item3) + " " + GetSortNullOptions(sortDescriptor[i].Item4);
					}
					else
					{
						queryBuilder += Column(sortDescriptor[i].Item2) + " " + GetOrder(sortDescriptor[i].Item3) + " " + GetSortNullOptions(sortDescriptor[i].Item4);
					}
					
				}
			}
		}

		/// <summary>
		/// Any value other than Ascending yields DESC.
		/// </summary>
		protected string GetOrder(SortOrder order)
		{
			if (order == SortOrder.Ascending)
			{
				return "ASC";
			}
			return "DESC";
		}

		/// <summary>
		/// Default and unknown values yield an empty string, which leaves null ordering to the
		/// database default.
		/// </summary>
		protected string GetSortNullOptions(SortNullOptions nullOption)
		{
			string option = string.Empty;
			switch (nullOption)
			{
				case SortNullOptions.NullsFirst:
					option = "NULLS FIRST";
					break;
				case SortNullOptions.NullsLast:
					option = "NULLS LAST";
					break;
				case SortNullOptions.Default:
				default:
					break;
			}
			return option;

		}

		/// <summary>
		/// Zero or negative values add no clause; offset 40 and limit 20 give "LIMIT 20 OFFSET 40".
		/// When a CTE is requested and supported and paging applies, the existing query is first
		/// wrapped as cte_subquery.
		/// </summary>
		protected void AppendOffsetLimit(QueryBuilder queryBuilder, int offset, int limit, bool useCTE = false)
		{
			if (useCTE && Storage.CanUseCTE)
			{
				if (limit > 0 || offset > 0)
				{
					queryBuilder.EncapsulateWithCTE("cte_subquery");
				}
			}
			if (limit > 0)
			{
				queryBuilder += "LIMIT " + limit.ToString();
			}
			if (offset > 0)
			{
				queryBuilder += "OFFSET " + offset.ToString();
			}
		}

		/// <summary>
		/// Null or empty criteria leave the query unchanged. BuildGetIdsQuery and
		/// BuildQueryForSyncFilters use this method, whereas BuildGetIndexesQuery writes its own
		/// WHERE for the selection criteria.
		/// </summary>
		protected virtual void AppendWhereCriteria(QueryBuilder queryBuilder, ICriteria criteria)
		{
			if (criteria != null && !criteria.IsEmpty)
			{
				queryBuilder.AppendWhereOrAnd();
				queryBuilder += criteria.ToString(this);
			}
		}

		/// <summary>
		/// Writes a CASE expression that maps the SQL expression objectClassId, inserted verbatim,
		/// to a localized class name. Single quotes are doubled to form valid SQL literals, so
		/// l'objet becomes 'l''objet'. Several classes share a name.
		/// </summary>
		protected void BuildSourceNameQuery(QueryBuilder queryBuilder, string objectClassId, Enum attributesName)
		{
			queryBuilder += "CASE";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(Activity)).ToString() + " THEN '" + CoreStrings.ActivityClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(JaltetroDoc)).ToString() + " THEN '" + CoreStrings.DocumentClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(Note)).ToString() + " THEN '" + CoreStrings.NoteClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(ActivityTime)).ToString() + " THEN '" + CoreStrings.ActivityTimeClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(Periodicity)).ToString() + " THEN '" + CoreStrings.PeriodicityClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(ActivityAssignee)).ToString() + " THEN '" + CoreStrings.ActivityAssigneeClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(ClassificationItemLink)).ToString() + " THEN '" + CoreStrings.ClassificationClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(ClassificationItem)).ToString() + " THEN '" + CoreStrings.ClassificationClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(Matter)).ToString() + " THEN '" + CoreStrings.MatterClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(CorporateBookMatter)).ToString() + " THEN '" + CoreStrings.CorporateBook.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(ClientMatter)).ToString() + " THEN '" + CoreStrings.ClientBOClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(EmployeeMatter)).ToString() + " THEN '" + CoreStrings.EmployeeClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(FormMatter)).ToString() + " THEN '" + CoreStrings.MatterClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(Guide)).ToString() + " THEN '" + CoreStrings.GuideClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(ChatMessage)).ToString() + " THEN '" + CoreStrings.ChatMessageClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(GLConciliation)).ToString() + " THEN '" + CoreStrings.GLConciliationClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(GLTransaction)).ToString() + " THEN '" + CoreStrings.GeneralLedgerClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(SupplierTransaction)).ToString() + " THEN '" + CoreStrings.SupplierTransactionClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(IdNumber)).ToString() + " THEN '" + CoreStrings.IdNumberClassTypeName.Replace("'", "''")+ "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + 203.ToString() + " THEN '" + CoreStrings.ThirdPartyClassTypeName.Replace("'", "''")+ "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(MoralActor)).ToString() + " THEN '" + CoreStrings.MoralActorGroupClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(PhysicalActor)).ToString() + " THEN '" + CoreStrings.PhysicalActorClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(AuthorizedActor)).ToString() + " THEN '" + CoreStrings.AuthorizedActorClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(Contact)).ToString() + " THEN '" + CoreStrings.ContactClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(Phone)).ToString() + " THEN '" + CoreStrings.PhoneClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(Email)).ToString() + " THEN '" + CoreStrings.EmailClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(Address)).ToString() + " THEN '" + CoreStrings.AddressClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(NorthAmericanAddress)).ToString() + " THEN '" + CoreStrings.AddressClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(InternationalAddress)).ToString() + " THEN '" + CoreStrings.AddressClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(InfoBureau)).ToString() + " THEN '" + CoreStrings.InfoBureauClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(Fee)).ToString() + " THEN '" + CoreStrings.FeeTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(Employee)).ToString() + " THEN '" + CoreStrings.EmployeeClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(ClientBO)).ToString() + " THEN '" + CoreStrings.ClientBOClassTypeName.Replace("'", "''") + "'";
			queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(SupplierBO)).ToString() + " THEN '" + CoreStrings.SupplierBOClassTypeName.Replace("'", "''") + "'";
            queryBuilder += "   WHEN " + objectClassId + " = " + ClassIds.Get(typeof(ConflictStatus)).ToString() + " THEN '" + CoreStrings.ConflictStatusTxt.Replace("'", "''") + "'";
            // Any class id not listed yields the literal 'Missing'.
            queryBuilder += " ELSE 'Missing'";
			queryBuilder += " END " + As(attributesName);
		}

		#region private
		/// <summary>
		/// Exceptions from DoLoad are logged with their message, the database name and the query
		/// text, then mapped to a Status by Storage.GetStatus; rows is null after a failure.
		/// </summary>
		private Status Load(QueryBuilder query, StorageAttributesMapper attributeMappings, out List<JCAttributeCollection> rows)
		{
			Status status = Status.Success;
			rows = null;
			using (LoggerHelper.CreateMethodLogger(Log, "Load"))
			{
				try
				{
					DoLoad(query, attributeMappings, out rows);
				}
				catch (Exception ex)
				{
					// An exception occurred, we log it
					Log.Error(ex, "An exception occurred when trying to load data. " + ex.Message + "; DB=" + Storage.DbDescriptor.Name + "; Query=" + query.GetObfuscatedCommandText());
					// And convert it to a status
					status = Storage.GetStatus(ex);
				}
			}
			return status;
		}
		/// <summary>
		/// Uses a fixed logger name rather than the runtime subclass type.
		/// </summary>
		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DataAccessCollector");
				}
				return m_logger;
			}
		}

		#endregion
  }
}
