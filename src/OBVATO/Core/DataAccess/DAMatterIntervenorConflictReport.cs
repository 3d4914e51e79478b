/*
 * Builds the SQL for a report of the actors linked to a set of matters, with each row carrying
 * actor details, matter-actor relation fields and the actor's conflict status on that matter. Each
 * query is assembled over the join text from BuildVirtualTableQuery. AddDefaultWhere then limits
 * it to the matters in MatterIds, and it must run before any caller criteria because it always
 * writes the WHERE keyword. The load query also adds correlated counts of notes and JaltetroDoc
 * rows attached to the conflict status, while the attribute query selects only the requested
 * columns.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Meta;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OBVATO.Core.DataAccess
{
    internal class DAMatterIntervenorConflictReport : DataAccessCollector
    {
        #region constant

        /// <summary>
        /// Passed both to the base constructor and to ConstructMappings, each time paired with the
        /// report item attribute type.
        /// </summary>
        public const string c_Prefix = "matinterrep";

        // Attributes that BuildAttributeQuery has a select branch for.
        private static readonly System.Enum[] s_SelectableAttributes =
        {
            StandardAttributes.Id, MatterIntervenorConflictReportItemAttributes.ActorId, MatterIntervenorConflictReportItemAttributes.ActorName,
            MatterIntervenorConflictReportItemAttributes.ActorType, MatterIntervenorConflictReportItemAttributes.Gender, MatterIntervenorConflictReportItemAttributes.LawyerId,
            MatterIntervenorConflictReportItemAttributes.EndDate, MatterIntervenorConflictReportItemAttributes.RelationsIds, MatterIntervenorConflictReportItemAttributes.RelationsTypes,
            MatterIntervenorConflictReportItemAttributes.RelationsClassDefIds, MatterIntervenorConflictReportItemAttributes.MatterId, MatterIntervenorConflictReportItemAttributes.ConflictStatus,
            MatterIntervenorConflictReportItemAttributes.ConflictId, MatterIntervenorConflictReportItemAttributes.LastModification
        };
        
        #endregion

        /// <summary>
        /// matterIds may be null or empty here; AddDefaultWhere later turns such a value into a
        /// single zero id.
        /// </summary>
        public DAMatterIntervenorConflictReport(DbStorage storage, int[] matterIds)
            : base(storage, c_Prefix, typeof(MatterIntervenorConflictReportItemAttributes))
        {
            ConstructMappings(c_Prefix, typeof(MatterIntervenorConflictReportItemAttributes));
            // Read once from the current culture at construction, for example "fr" under a French
            // culture; later culture changes do not update it.
            Language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            MatterIds = matterIds;
            // MainMatterId keeps its default of 0 when no ids are given; otherwise it is the first
            // id, e.g. 7 for {7, 3}.
            if (MatterIds != null && MatterIds.Count() > 0)
            {
                MainMatterId = matterIds.First();
            }
        }

        public string Language { get; set; }

        /// <summary>
        /// Public and settable, and AddDefaultWhere replaces a null or empty value with {0}, so
        /// callers can see that value afterwards.
        /// </summary>
        public int[] MatterIds { get; set; }

        private int MainMatterId { get; set; }

        /// <summary>
        /// Columns come from the actor, matter-actor and conflict status tables joined in
        /// BuildVirtualTableQuery. Each one is aliased to the report's own attribute column so the
        /// rows map onto the report item attributes.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            queryBuilder += Column(IndexedDataEntity.Actor, StandardAttributes.Id, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.ActorId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.ActorName) + ", ";
            queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Type, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.ActorType) + ", ";
            queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Gender, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.Gender) + ", ";
            queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.LawyerId, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.LawyerId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.End, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.EndDate) + ", ";
            queryBuilder += Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.MatterId, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.MatterId) + ", ";
            // The conflict status table is left-joined, so for an actor with no non-deleted status
            // on the matter these conflict columns come back null.
            queryBuilder += Column(BusinessEntity2.ConflictStatus, StandardAttributes.Id, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.ConflictId) + ", ";
            queryBuilder += Column(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.State, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.ConflictStatus) + ", ";
            queryBuilder += Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationIds, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.RelationsIds) + ", ";
            queryBuilder += Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationTypes, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.RelationsTypes) + ", ";
            queryBuilder += Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationClassDefIds, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.RelationsClassDefIds) + ", ";
            queryBuilder += Column(BusinessEntity2.ConflictStatus, TrackingAttributes.ModifiedOn, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.LastModification) + ", ";
            // Counts non-deleted notes whose object class is the ConflictStatus class id and whose
            // object id is this row's conflict status id. The subquery runs per row, and when the
            // left join found no status the id is null, so no note matches and the count is 0.
            queryBuilder += "(SELECT COUNT(" + Column(BusinessEntity.Note, StandardAttributes.Id, true) + ") ";
            queryBuilder += " FROM " + TableName(BusinessEntity.Note);
            queryBuilder += " WHERE " + Column(BusinessEntity.Note, NoteAttributes.ObjectClassId, true) + " = " + queryBuilder.FormatParam(ClassIds.Get(typeof(DataObjects.ConflictStatus)), false);
            queryBuilder += " AND " + Column(BusinessEntity.Note, NoteAttributes.ObjectId, true) + " = " + Column(BusinessEntity2.ConflictStatus, StandardAttributes.Id, true);
            queryBuilder += " AND NOT " + Column(BusinessEntity.Note, TrackingAttributes.Deleted, true) + " ) AS " + Column(MatterIntervenorConflictReportItemAttributes.NoteCount) + ", ";

            // The same correlated count over JaltetroDoc rows attached to the conflict status,
            // returned as GedCount.
            queryBuilder += "(SELECT COUNT(" + Column(JaltetroEntity.JaltetroDoc, StandardAttributes.Id, true) + ") ";
            queryBuilder += " FROM " + TableName(JaltetroEntity.JaltetroDoc);
            queryBuilder += " WHERE " + Column(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, true) + " = " + queryBuilder.FormatParam(ClassIds.Get(typeof(DataObjects.ConflictStatus)), false);
            queryBuilder += " AND " + Column(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, true) + " = " + Column(BusinessEntity2.ConflictStatus, StandardAttributes.Id, true);
            queryBuilder += " AND NOT " + Column(JaltetroEntity.JaltetroDoc, TrackingAttributes.Deleted, true) + " ) AS " + Column(MatterIntervenorConflictReportItemAttributes.GedCount);

            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();

            // The matter filter goes in first because AddDefaultWhere always writes WHERE;
            // AppendWhereOrAnd then joins the criteria onto it.
            AddDefaultWhere(queryBuilder);

            // A null or empty criteria adds nothing, which leaves only the matter filter.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder.AppendWhereOrAnd();
                queryBuilder += criteria.ToString(this);
            }

            // sortDescriptor is read without a null check, so callers pass an empty descriptor
            // rather than null; with no entries the rows are ordered by actor name ascending.
            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + " ASC ";
            }
            else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }

            // Paging comes last, after the ordering, so consecutive pages follow the same order.
            AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
        }

        /// <summary>
        /// Counts over the same joined rows and filters as BuildLoadQuery but without ordering or
        /// paging, so the total matches the unpaged load for the same matters and criteria.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT COUNT(*) FROM ";
            queryBuilder += BuildVirtualTableQuery();

            AddDefaultWhere(queryBuilder);

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder.AppendWhereOrAnd();
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// Selects only the requested attributes. An attribute with no branch below is skipped and
        /// adds nothing to the list.
        /// NoteCount and GedCount are never selectable here.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<System.Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            // Tracks whether a column has been written yet, so the separator only goes between
            // columns.
            bool first = true;
            foreach (var attr in attributes)
            {
                // Unlisted attributes are skipped before the comma step, so they leave no stray
                // separator; e.g. [ActorName, NoteCount, Gender] yields two columns with one comma
                // between them.
                if (!s_SelectableAttributes.Contains(attr))
                {
                    continue;
                }

                // Append comma for all attributes unless it's the first one.
                if (!first)
                {
                    queryBuilder += ", ";
                }
                else
                {
                    first = false;
                }

                // Id and ActorId both select the actor's id, and both alias it as the Id column.
                if (attr.Equals(StandardAttributes.Id) || attr.Equals(MatterIntervenorConflictReportItemAttributes.ActorId))
                {
                    queryBuilder += Column(IndexedDataEntity.Actor, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id);
                }
                else if (attr.Equals(MatterIntervenorConflictReportItemAttributes.ActorName))
                {
                    queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.ActorName);
                }
                else if (attr.Equals(MatterIntervenorConflictReportItemAttributes.ActorType))
                {
                    queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Type, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.ActorType);
                }
                else if (attr.Equals(MatterIntervenorConflictReportItemAttributes.Gender))
                {
                    queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.Gender, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.Gender);
                }
                else if (attr.Equals(MatterIntervenorConflictReportItemAttributes.LawyerId))
                {
                    queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.LawyerId, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.LawyerId);
                }
                else if (attr.Equals(MatterIntervenorConflictReportItemAttributes.EndDate))
                {
                    queryBuilder += Column(IndexedDataEntity.Actor, IndexedActorAttributes.End, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.EndDate);
                }
                else if (attr.Equals(MatterIntervenorConflictReportItemAttributes.RelationsIds))
                {
                    queryBuilder += Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationIds, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.RelationsIds);
                }
                else if (attr.Equals(MatterIntervenorConflictReportItemAttributes.RelationsTypes))
                {
                    queryBuilder += Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationTypes, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.RelationsTypes);
                }
                else if (attr.Equals(MatterIntervenorConflictReportItemAttributes.RelationsClassDefIds))
                {
                    queryBuilder += Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationClassDefIds, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.RelationsClassDefIds);
                }
                else if (attr.Equals(MatterIntervenorConflictReportItemAttributes.MatterId))
                {
                    queryBuilder += Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.MatterId, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.MatterId);
                }
                else if (attr.Equals(MatterIntervenorConflictReportItemAttributes.ConflictStatus))
                {
                    queryBuilder += Column(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.State, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.ConflictStatus);
                }
                else if (attr.Equals(MatterIntervenorConflictReportItemAttributes.ConflictId))
                {
                    queryBuilder += Column(BusinessEntity2.ConflictStatus, StandardAttributes.Id, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.ConflictId);
                }
                else if (attr.Equals(MatterIntervenorConflictReportItemAttributes.LastModification))
                {
                    queryBuilder += Column(BusinessEntity2.ConflictStatus, TrackingAttributes.ModifiedOn, true) + " AS " + Column(MatterIntervenorConflictReportItemAttributes.LastModification);
                }
            }

            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();

            // The matter filter comes first, then the criteria, as in the load query.
            AddDefaultWhere(queryBuilder);

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder.AppendWhereOrAnd();
                queryBuilder += criteria.ToString(this);
            }

            // Uses the same default order and paging as BuildLoadQuery.
            if (sortDescriptor.Count == 0)
            {
                queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name, true) + " ASC ";
            }
            else
            {
                AppendSortExpression(queryBuilder, null, sortDescriptor);
            }

            AppendOffsetLimit(queryBuilder, offset, limit, false);

            return queryBuilder;
        }

        public override QueryBuilder BuildQueryForSyncFilters(ICriteria criteria, FilterCollection filters  )
        {
            // The base builds the sync-filter query, and this override then starts a WHERE on it
            // for the matters in MatterIds and appends the criteria.
            QueryBuilder builder = base.BuildQueryForSyncFilters(criteria, filters);

            // Inserts the where crit
            AddDefaultWhere(builder);

            if (criteria != null && !criteria.IsEmpty)
            {
                builder.AppendWhereOrAnd();
                builder += criteria.ToString(this);
            }

            return builder;
        }

		/// <summary>
		/// Returns the join as plain text rather than a builder, so the query methods can append it
		/// right after FROM.
		/// </summary>
		public override string BuildVirtualTableQuery()
		{
			var queryBuilder = Storage.CreateQueryBuilder();

			// Matter-actor rows drive the report, with one output row per matter-actor link that
			// passes the joins.
			queryBuilder += TableName(IndexedDataEntity.MatterActor);

			// Inner join, so a matter-actor row whose actor is missing from the actor table
			// produces no report row.
			queryBuilder += "JOIN " + TableName(IndexedDataEntity.Actor) +
			" ON " + Column(IndexedDataEntity.Actor, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.ActorId, true);

			// Left join matched on both matter and actor. The deleted test sits in the ON clause,
			// so a deleted status leaves the actor row in place with null status columns instead
			// of removing it.
			queryBuilder += " LEFT JOIN " + TableName(BusinessEntity2.ConflictStatus) +
			" ON " + Column(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.MatterId, true) + " = " + Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.MatterId, true) +
			" AND " + Column(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.ActorId, true) + " = " + Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.ActorId, true) +
			" AND NOT " + Column(BusinessEntity2.ConflictStatus, TrackingAttributes.Deleted, true);

			// Any trailing semicolons are cut so the text can sit inside the outer statement.
			return queryBuilder.CommandText.TrimEnd(';');
		}

		/// <summary>
		/// Public so the same matter filter can be applied elsewhere; note that it changes
		/// MatterIds when that value is null or empty.
		/// </summary>
		public void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            // A null or empty list is replaced with a single zero id. This gives "IN (0)", which
            // keeps the SQL valid rather than "IN ()".
            if (MatterIds == null || MatterIds.Length == 0) MatterIds = new int[1];
            // Ids are written straight into the SQL text, not as parameters; e.g. {12, 40} gives "
            // WHERE <matter id column> IN (12,40)", and the replaced empty list gives IN (0).
            queryBuilder += " WHERE " + Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.MatterId, true) + " IN (" + string.Join(",", MatterIds)+ ")";
        }
    }
}
