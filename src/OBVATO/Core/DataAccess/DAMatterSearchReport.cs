/*
 * Builds the SQL for a matter search report that finds search terms in matter notes, activity
 * notes, intervenor and relation reference numbers, and matter custom data. BuildSearchQuery sets
 * up a UNION ALL of one subquery per source, aliased ms, and every subquery yields the same five
 * columns: matter id, object id, a "where" label, object class id and the matched text.
 * BuildVirtualTableQuery wraps that union with joins to the matter, its office and three actors.
 * The load, count and attribute queries each select from that virtual table and add the caller's
 * criteria. SearchNames must be set before any query is built, because each subquery's filter is
 * made from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Globalization;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Classes;

namespace OBVATO.Core.DataAccess
{
	internal class DAMatterSearchReport : DataAccessCollector
	{
		/// <summary>
		/// Alias of the union subquery; the joins in BuildVirtualTableQuery refer to its columns as
		/// "ms.".
		/// </summary>
		public const string c_Prefix = "ms";
		public const string c_noteAlias = "note";
		public const string c_intervenorAlias = "as_intervenor";
		public const string c_officeAlias = "as_office";

		/// <summary>
		/// The prefix and attribute type passed to the base are used again for ConstructMappings,
		/// so report columns resolve under the ms alias.
		/// </summary>
		public DAMatterSearchReport(DbStorage storage, IEnumerable<string> searchNames)
			: base(storage, c_Prefix, typeof(MatterSearchReportAttributes))
		{
			ConstructMappings(c_Prefix, typeof(MatterSearchReportAttributes));
			SearchNames = searchNames;
		}

		public IEnumerable<string> SearchNames { get; set; }

		/// <summary>
		/// Optional criteria that only the activity-note subquery appends, after its search-term
		/// filter.
		/// </summary>
		public ICriteria ActivitiesPermissionsCriteria { get; set; }

		/// <summary>
		/// Selects the union's own columns directly and takes each matter, office and actor field
		/// from a joined table, renaming it to its report attribute so criteria and sorting can use
		/// report column names.
		/// </summary>
		public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
			queryBuilder += "SELECT ";
			queryBuilder += Column(StandardAttributes.Id) + ", ";
			queryBuilder += Column(MatterSearchReportAttributes.Result) + ", ";
			queryBuilder += Column(MatterSearchReportAttributes.ObjectClassId) + ", ";
			queryBuilder += Column(MatterSearchReportAttributes.ObjectId) + ", ";
			queryBuilder += Column(MatterSearchReportAttributes.Where) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(MatterSearchReportAttributes.Number) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(MatterSearchReportAttributes.Description) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Start, true) + " AS " + Column(MatterSearchReportAttributes.OpenedOn) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.End, true) + " AS " + Column(MatterSearchReportAttributes.ClosedOn) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Type, true) + " AS " + Column(MatterSearchReportAttributes.MatterType) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterState, true) + " AS " + Column(MatterSearchReportAttributes.MatterState) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.IsRestricted, true) + " AS " + Column(MatterSearchReportAttributes.MatterIsRestricted) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.CourtNumber, true) + " AS " + Column(MatterSearchReportAttributes.CourtNumber) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true) + " AS " + Column(MatterSearchReportAttributes.ERDId) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationItemIds, true) + " AS " + Column(MatterSearchReportAttributes.ClassificationItemIds) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationDefIds, true) + " AS " + Column(MatterSearchReportAttributes.ClassificationDefIds) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.AssigneeIds, true) + " AS " + Column(MatterSearchReportAttributes.AssigneeIds) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true) + " AS " + Column(MatterSearchReportAttributes.InfoBureauId) + ", ";
			// The office identifier comes from the InfoBureau join aliased as_office.
			queryBuilder += Column(c_officeAlias, BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant) + " AS " + Column(MatterSearchReportAttributes.Office) + ", ";
			// The Actor table is joined three times, under the client_actor, responsible_actor and
			// client_responsible_actor aliases, and each join supplies one name column.
			queryBuilder += Column("client_actor", IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(MatterSearchReportAttributes.Client) + ", ";
			queryBuilder += Column("responsible_actor", IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(MatterSearchReportAttributes.ERD) + ", ";
			queryBuilder += Column("client_responsible_actor", IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(MatterSearchReportAttributes.ERC);
			queryBuilder += "FROM ";
			queryBuilder += BuildVirtualTableQuery();
			// Criteria are rendered against this collector, so attribute references become this
			// report's column names; a null or empty criteria adds no WHERE.
			if (criteria != null && !criteria.IsEmpty)
			{
				queryBuilder += " WHERE ";
				queryBuilder += criteria.ToString(this);
			}
			// With no sort given, results are ordered by matter number ascending.
			AppendOrderBy(queryBuilder, sortDescriptor);

			// Offset and limit are passed straight through to the base helper.
			AppendOffsetLimit(queryBuilder, offset, limit, false);

			return queryBuilder;
		}

		/// <summary>
		/// Counts over the same virtual table and criteria as the load query, with no ordering or
		/// paging.
		/// </summary>
		public override QueryBuilder BuildCountQuery(ICriteria criteria)
		{
			QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
			queryBuilder += "SELECT COUNT(*) ";
			queryBuilder += "FROM ";
			queryBuilder += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty)
			{
				queryBuilder += " WHERE ";
				queryBuilder += criteria.ToString(this);
			}

			return queryBuilder;
		}

		/// <summary>
		/// Selects only the requested attributes, as a comma-separated column list, from the
		/// virtual table, with the same filter, sort and paging rules as BuildLoadQuery.
		/// </summary>
		public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria,
			SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
			queryBuilder += "SELECT ";
			queryBuilder += String.Join(",", attributes.Select(x => Column(x)));

			queryBuilder += "FROM ";
			queryBuilder += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty)
			{
				queryBuilder += " WHERE ";
				queryBuilder += criteria.ToString(this);
			}
			AppendOrderBy(queryBuilder, sortDescriptor);

			AppendOffsetLimit(queryBuilder, offset, limit, false);

			return queryBuilder;
		}

		/// <summary>
		/// Returns SQL text, not a builder: the ms union followed by the LEFT JOINs that the outer
		/// SELECT reads matter, office and actor columns from.
		/// </summary>
		public override string BuildVirtualTableQuery()
		{
			QueryBuilder bQueryBuilder = Storage.CreateQueryBuilder();
			BuildSearchQuery(bQueryBuilder);

			// The union's id column holds the matter id in every subquery, so this join links each
			// hit to its matter.
			bQueryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = ms." + Column(StandardAttributes.Id);
			// LEFT JOINs keep a hit even when the matter has no office or actor, leaving those
			// columns NULL.
			bQueryBuilder += "LEFT JOIN " + TableName(BusinessEntity.InfoBureau) + " AS as_office ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true) + " = " + Column(c_officeAlias, BusinessEntity.InfoBureau, StandardAttributes.Id);
			bQueryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS client_actor ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true) + " = " + Column("client_actor", IndexedDataEntity.Actor, StandardAttributes.Id);
			bQueryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS responsible_actor ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true) + " = " + Column("responsible_actor", IndexedDataEntity.Actor, StandardAttributes.Id);
			bQueryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS client_responsible_actor ON " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true) + " = " + Column("client_responsible_actor", IndexedDataEntity.Actor, StandardAttributes.Id);

			// A trailing semicolon is trimmed so the text can be embedded inside the outer SELECT
			// ... FROM.
			return bQueryBuilder.CommandText.TrimEnd(';');
		}

		private void AppendOrderBy(QueryBuilder queryBuilder, SortDescriptor sortDescriptor)
		{
			// An empty sort descriptor falls back to ordering by matter number.
			if (sortDescriptor.Count == 0)
			{
				// Default order by
				queryBuilder += "ORDER BY " + Column(MatterSearchReportAttributes.Number) + " ASC ";
			}
			else
			{
				AppendSortExpression(queryBuilder, null, sortDescriptor);
			}
		}

		/// <summary>
		/// Writes "( subquery UNION ALL subquery ... ) ms"; bFirstQuery makes sure UNION ALL goes
		/// only between subqueries, never before the first.
		/// </summary>
		private void BuildSearchQuery(QueryBuilder queryBuilder)
		{
			bool bFirstQuery = true;
			// The five SearchType values are added together, and each one is then tested against
			// that sum with a bitwise AND to decide whether its subquery is included.
			int iSearchTypes = (int)SearchType.MatterNote + (int)SearchType.ActivityNote + (int)SearchType.IntervenorReference + (int)SearchType.IntervenorRelationReference + (int)SearchType.CustomMetadata;

			bool bSearchMatterNote = (iSearchTypes & (int)SearchType.MatterNote) != 0;
			bool bSearchActivityNote = (iSearchTypes & (int)SearchType.ActivityNote) != 0;
			bool bSearchIntervenorReference = (iSearchTypes & (int)SearchType.IntervenorReference) != 0;
			bool bSearchIntervenorRelationReference = (iSearchTypes & (int)SearchType.IntervenorRelationReference) != 0;
			bool bSearchCustomMetadata = (iSearchTypes & (int) SearchType.CustomMetadata) != 0;

			// UNION ALL keeps duplicate rows, so the same matter can appear once for every
			// matching note, reference or custom value.
			queryBuilder += "( ";
			if (bSearchMatterNote)
			{
				if (!bFirstQuery) queryBuilder += "UNION ALL ";
				bFirstQuery = false;
				BuildSearchMatterNoteQuery(queryBuilder);
			}

			if (bSearchActivityNote)
			{
				if (!bFirstQuery) queryBuilder += "UNION ALL ";
				bFirstQuery = false;
				BuildSearchActivityNoteQuery(queryBuilder);
			}

			if (bSearchIntervenorReference)
			{
				if (!bFirstQuery) queryBuilder += "UNION ALL ";
				bFirstQuery = false;
				BuildSearchIntervenorRefQuery(queryBuilder);
			}

			if (bSearchIntervenorRelationReference)
			{
				if (!bFirstQuery) queryBuilder += "UNION ALL ";
				bFirstQuery = false;
				BuildSearchIntervenorRelationRefQuery(queryBuilder);
			}

			if (bSearchCustomMetadata)
			{
				if (!bFirstQuery) queryBuilder += "UNION ALL ";
				bFirstQuery = false;
				BuildSearchCustomMetadataQuery(queryBuilder);
			}

			queryBuilder += ") ms";
		}

		/// <summary>
		/// Subquery for notes attached directly to a matter; both the id and object id columns are
		/// the matter id.
		/// </summary>
		private void BuildSearchMatterNoteQuery(QueryBuilder queryBuilder)
		{
			queryBuilder += "SELECT ";
			queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", ";
			queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(MatterSearchReportAttributes.ObjectId) + ", ";
			// The "where" label is a localized string sent as a parameter, the same on every row
			// of this subquery.
			queryBuilder += queryBuilder.FormatParam(CoreStrings.SearchResultNoteMatter, false) + " AS " + Column(MatterSearchReportAttributes.Where) + ", ";
			queryBuilder += Column(c_noteAlias, BusinessEntity.Note, NoteAttributes.ObjectClassId) + " AS " + Column(MatterSearchReportAttributes.ObjectClassId) + ", ";
			queryBuilder += Column(c_noteAlias, BusinessEntity.Note, NoteAttributes.Value) + " AS " + Column(MatterSearchReportAttributes.Result);
			queryBuilder += "FROM ";
			queryBuilder += TableName(IndexedDataEntity.Matter);
			// The join keeps only non-deleted notes whose object class is Matter or a class
			// derived from it.
			queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.Note) + " AS note ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + Column(c_noteAlias, BusinessEntity.Note, NoteAttributes.ObjectId) + " AND " + Column(c_noteAlias, BusinessEntity.Note, NoteAttributes.ObjectClassId) + " in " + queryBuilder.FormatParam(ClassIds.GetDerivedClassIds(typeof(Matter), true), true) + " AND " + Column(c_noteAlias, BusinessEntity.Note, TrackingAttributes.Deleted) + " = " + queryBuilder.FormatParam(false, false);
			queryBuilder += "WHERE ";
			// Each search term becomes one accent-insensitive, case-insensitive substring test,
			// and the tests are ANDed, so a note must contain every term; for ["smith", "lease"]
			// the value must contain both "%smith%" and "%lease%". Rows without a note have a NULL
			// value and fail the filter.
			queryBuilder += string.Join(" AND ", SearchNames.Select(x => "(unaccent(" + Column(c_noteAlias, BusinessEntity.Note, NoteAttributes.Value) + ") ILIKE unaccent(" + queryBuilder.FormatParam("%" + x + "%", false) + "))"));
		}

		/// <summary>
		/// Subquery for notes on activities; the id column is the activity's matter id and the
		/// object id is the activity id.
		/// </summary>
		private void BuildSearchActivityNoteQuery(QueryBuilder queryBuilder)
		{
			queryBuilder += "SELECT ";
			queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true) + " AS " + Column(StandardAttributes.Id) + ", ";
			queryBuilder += Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) + " AS " + Column(MatterSearchReportAttributes.ObjectId) + ", ";
			queryBuilder += queryBuilder.FormatParam(CoreStrings.SearchResultNoteActivity, false) + " AS " + Column(MatterSearchReportAttributes.Where) + ", ";
			queryBuilder += Column(c_noteAlias, BusinessEntity.Note, NoteAttributes.ObjectClassId) + " AS " + Column(MatterSearchReportAttributes.ObjectClassId) + ", ";
			queryBuilder += Column(c_noteAlias, BusinessEntity.Note, NoteAttributes.Value) + " AS " + Column(MatterSearchReportAttributes.Result);
			queryBuilder += "FROM ";
			queryBuilder += TableName(IndexedDataEntity.Activity);
			// The matter, office and activity definition tables are joined by name with no alias,
			// and none of their columns is selected; the permission criteria appended at the end
			// is the only later text in this subquery that can refer to them.
			queryBuilder += " LEFT JOIN " + " " + Storage.TableName(IndexedDataEntity.Matter) + " " + "ON" + " " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true);
			queryBuilder += " LEFT JOIN " + " " + Storage.TableName(BusinessEntity.InfoBureau) + " " + "ON" + " " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);
			queryBuilder += " LEFT JOIN " + " " + Storage.TableName(EventEntity.ActivityDefinition) + " " + "ON" + " " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true);
			// Notes are restricted to non-deleted ones whose class is Activity or a class derived
			// from it.
			queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.Note) + " AS note ON " + Column(IndexedDataEntity.Activity, StandardAttributes.Id, true) + " = " + Column(c_noteAlias, BusinessEntity.Note, NoteAttributes.ObjectId) + " AND " + Column(c_noteAlias, BusinessEntity.Note, NoteAttributes.ObjectClassId) + " in " + queryBuilder.FormatParam(ClassIds.GetDerivedClassIds(typeof(Activity), true), true) + " AND " + Column(c_noteAlias, BusinessEntity.Note, TrackingAttributes.Deleted) + " = " + queryBuilder.FormatParam(false, false);
			queryBuilder += "WHERE ";
			queryBuilder += string.Join(" AND ", SearchNames.Select(x => "(unaccent(" + Column(c_noteAlias, BusinessEntity.Note, NoteAttributes.Value) + ") ILIKE unaccent(" + queryBuilder.FormatParam("%" + x + "%", false) + "))"));
			// Permission criteria, when present, narrow activity-note hits only; the other
			// subqueries get no such filter.
			if (ActivitiesPermissionsCriteria != null && !ActivitiesPermissionsCriteria.IsEmpty)
			{
				queryBuilder += "AND ";
				queryBuilder += ActivitiesPermissionsCriteria.ToString(this);
			}
		}

		/// <summary>
		/// Subquery matching an intervenor's own reference number; the id column is the
		/// intervenor's matter id.
		/// </summary>
		private void BuildSearchIntervenorRefQuery(QueryBuilder queryBuilder)
		{
			queryBuilder += "SELECT ";
			queryBuilder += Column(MatterEntity.Intervenor, IntervenorAttributes.MatterId, true) + " AS " + Column(StandardAttributes.Id) + ", ";
			queryBuilder += Column(MatterEntity.Intervenor, StandardAttributes.Id, true) + " AS " + Column(MatterSearchReportAttributes.ObjectId) + ", ";
			queryBuilder += queryBuilder.FormatParam(CoreStrings.SearchResultRefIntervenor, false) + " AS " + Column(MatterSearchReportAttributes.Where) + ", ";
			// The class id is written into the SQL as a literal value, the same for every row.
			queryBuilder += ClassIds.Get(typeof(Intervenor)) + " AS " + Column(MatterSearchReportAttributes.ObjectClassId) + ", ";
			queryBuilder += Column(MatterEntity.Intervenor, IntervenorAttributes.ReferenceNumber, true) + " AS " + Column(MatterSearchReportAttributes.Result);
			queryBuilder += "FROM ";
			queryBuilder += TableName(MatterEntity.Intervenor);
			queryBuilder += "WHERE ";
			// Deleted intervenors are excluded before the search terms are applied.
			queryBuilder += Column(MatterEntity.Intervenor, TrackingAttributes.Deleted, true) + " = " + queryBuilder.FormatParam(false, false);
			queryBuilder += "AND ";
			queryBuilder += string.Join(" AND ", SearchNames.Select(x => "(unaccent(" + Column(MatterEntity.Intervenor, IntervenorAttributes.ReferenceNumber, true) + ") ILIKE unaccent(" + queryBuilder.FormatParam("%" + x + "%", false) + "))"));
		}

		/// <summary>
		/// Subquery matching reference numbers on intervenor relations; the matter id comes from
		/// the intervenor that each relation points to.
		/// </summary>
		private void BuildSearchIntervenorRelationRefQuery(QueryBuilder queryBuilder)
		{
			queryBuilder += "SELECT ";
			queryBuilder += Column(c_intervenorAlias, MatterEntity.Intervenor, IntervenorAttributes.MatterId) + " AS " + Column(StandardAttributes.Id) + ", ";
			queryBuilder += Column(MatterEntity.IntervenorRelation, StandardAttributes.Id, true) + " AS " + Column(MatterSearchReportAttributes.ObjectId) + ", ";
			queryBuilder += queryBuilder.FormatParam(CoreStrings.SearchResultRefRelation, false) + " AS " + Column(MatterSearchReportAttributes.Where) + ", ";
			queryBuilder += ClassIds.Get(typeof(IntervenorRelation)) + " AS " + Column(MatterSearchReportAttributes.ObjectClassId) + ", ";
			queryBuilder += Column(MatterEntity.IntervenorRelation, IntervenorRelationAttributes.ReferenceNumber, true) + " AS " + Column(MatterSearchReportAttributes.Result);
			queryBuilder += "FROM ";
			queryBuilder += TableName(MatterEntity.IntervenorRelation);
			// The as_intervenor join is the only route from a relation to its matter.
			queryBuilder += "LEFT JOIN " + TableName(MatterEntity.Intervenor) + " AS as_intervenor" + " ON " + Column(MatterEntity.IntervenorRelation, IntervenorRelationAttributes.IntervenorId, true) + " = " + Column(c_intervenorAlias, MatterEntity.Intervenor, StandardAttributes.Id);
			queryBuilder += "WHERE ";
			// Both the linked intervenor and the relation itself must be non-deleted.
			queryBuilder += Column(c_intervenorAlias, MatterEntity.Intervenor, TrackingAttributes.Deleted) + " = " + queryBuilder.FormatParam(false, false);
			queryBuilder += "AND ";
			queryBuilder += Column(MatterEntity.IntervenorRelation, TrackingAttributes.Deleted, true) + " = " + queryBuilder.FormatParam(false, false);
			queryBuilder += "AND ";
			queryBuilder += string.Join(" AND ", SearchNames.Select(x => "(unaccent(" + Column(MatterEntity.IntervenorRelation, IntervenorRelationAttributes.ReferenceNumber, true) + ") ILIKE unaccent(" + queryBuilder.FormatParam("%" + x + "%", false) + "))"));
		}
		/// <summary>
		/// Subquery matching custom metadata values stored for a matter; no deleted-row filter is
		/// applied here.
		/// </summary>
		private void BuildSearchCustomMetadataQuery(QueryBuilder queryBuilder)
		{
			queryBuilder += "SELECT ";
			queryBuilder += Column(IndexedDataEntity.MatterCustomData, IndexedMatterCustomDataAttributes.MatterId, true) + " AS " + Column(StandardAttributes.Id) + ", ";
			queryBuilder += Column(IndexedDataEntity.MatterCustomData, StandardAttributes.Id, true) + " AS " + Column(MatterSearchReportAttributes.ObjectId) + ", ";
			// The "where" column is a SQL expression built from the row's section and label, not a
			// parameter.
			queryBuilder += GetCustomMetatdataLocation() + " AS " + Column(MatterSearchReportAttributes.Where) + ", ";
			queryBuilder += ClassIds.Get(typeof(DataObjects.MetaData)) + " AS " + Column(MatterSearchReportAttributes.ObjectClassId) + ", ";
			queryBuilder += Column(IndexedDataEntity.MatterCustomData, IndexedMatterCustomDataAttributes.CustomValue, true) + " AS " + Column(MatterSearchReportAttributes.Result);
			queryBuilder += "FROM ";
			queryBuilder += TableName(IndexedDataEntity.MatterCustomData);
			queryBuilder += "WHERE ";
			queryBuilder += string.Join(" AND ", SearchNames.Select(x => "(unaccent(" + Column(IndexedDataEntity.MatterCustomData, IndexedMatterCustomDataAttributes.CustomValue, true) + ") ILIKE unaccent(" + queryBuilder.FormatParam("%" + x + "%", false) + "))"));
		}

		/// <summary>
		/// Returns a SQL expression that reads one language key from the JSON section and label
		/// columns and joins the two values with " -&gt; ".
		/// </summary>
		private string GetCustomMetatdataLocation()
		{
			// Only English cultures pick "en"; every other UI language falls back to "fr", for
			// example "de-DE" gives "fr".
			string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals("en",StringComparison.InvariantCultureIgnoreCase) ? "en" : "fr";
			// The ->'en' lookup yields a quoted JSON string, which trim removes; for section
			// {"en":"Billing"} and label {"en":"Code"} the result is Billing -> Code.
			string location = string.Format("trim(both '\"' from (section::json->'{0}')::text) || ' -> ' || trim(both '\"' from (label::json->'{0}')::text)",language);
			return location;
		}
	}
}
