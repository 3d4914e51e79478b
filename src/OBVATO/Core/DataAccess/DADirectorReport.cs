/*
 * Builds and post-processes a director report for one corporation. BuildLoadQuery selects
 * non-deleted corporate-actor rows whose title item has the Director system id, with each actor's
 * display name, a localized function label and start and end dates. The rows can be narrowed to a
 * StartDate–EndDate window and by extra criteria. DoLoad runs the query through the base loader
 * and, when GroupByDate is set, replaces each actor's rows with one row per merged date range. The
 * corporation id and language are fixed at construction.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;

#endregion

namespace OBVATO.Core.DataAccess
{
    internal class DADirectorReport : DataAccessCollector
    {
        /// <summary>
        /// Corporation whose directors are listed, bound as a parameter in the WHERE.
        /// </summary>
        private int m_corpoId;
        /// <summary>
        /// Language used to pick the function label from the system or user string tables.
        /// </summary>
        private string m_language;

        #region constructors

        public DADirectorReport(Storage.DbStorage storage, int corporationId, string language) :
            base(storage, "adr", typeof(DirectorReportAttributes))
        {
            m_corpoId = corporationId;
            m_language = language;
            GroupByDate = false;
        }

        #endregion

        #region properties

        /// <summary>
        /// Indicate if base query result should be group by consecutive dates 
        /// Only use this if you select all CorpoActorAtributes
        /// Exemple join two records in one if second start_date is a day after first end_date, the new row keep the first start_Date and the second end_date 
        /// </summary>
        public bool GroupByDate {
            get;
            set;
        }

        /// <summary>
        /// Optional report window. A null bound drops its own filter; together the bounds keep
        /// mandates overlapping the window.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        #endregion

        #region methods

        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT " + Column(CorporateEntities.CorpoActor, StandardAttributes.Id, true) + As(StandardAttributes.Id);
            queryBuilder += "      ," + Column("a", BusinessEntity.Actor, StandardAttributes.Id) + As(DirectorReportAttributes.ActorId);
            queryBuilder += "      ," + BuildNaturalNameQuery("p", "m") + As(DirectorReportAttributes.Name);
            queryBuilder += "      ," + BuildPositionQuery();
            queryBuilder += "      ," + Column(CorporateEntities.CorpoActor, LifetimeAttributes.Start, true) + As(DirectorReportAttributes.StartDate);
            queryBuilder += "      ," + Column(CorporateEntities.CorpoActor, LifetimeAttributes.End, true) + As(DirectorReportAttributes.EndDate);
            queryBuilder += "FROM " + TableName(CorporateEntities.CorpoActor);
            queryBuilder += "JOIN " + TableName(BusinessEntity.Actor) + " a";
            queryBuilder += "   ON " + Column("a", BusinessEntity.Actor, StandardAttributes.Id);
            queryBuilder += "       = " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId, true);
            // Both actor kinds are LEFT JOINed, so a row survives whichever of the two the actor
            // has; the name expression combines whatever matches.
            queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.PhysicalActor) + " p";
            queryBuilder += "   ON " + Column("p", BusinessEntity.Actor, StandardAttributes.Id);
            queryBuilder += "       = " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId, true);
            queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.MoralActor) + " m";
            queryBuilder += "   ON " + Column("m", BusinessEntity.Actor, StandardAttributes.Id);
            queryBuilder += "       = " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId, true);
            // The title join is inner, so rows without a title item are excluded. The function
            // join is a LEFT JOIN, and a missing function item leaves Position NULL.
            queryBuilder += "JOIN " + TableName(ListEntity.ClassificationItem) + " t";
            queryBuilder += "   ON " + Column("t", ListEntity.ClassificationItem, StandardAttributes.Id);
            queryBuilder += "       = " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.TitleId, true);
            queryBuilder += "LEFT JOIN " + TableName(ListEntity.ClassificationItem) + " f";
            queryBuilder += "   ON " + Column("f", ListEntity.ClassificationItem, StandardAttributes.Id);
            queryBuilder += "       = " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.FunctionId, true);
            queryBuilder += "WHERE";
            queryBuilder += "   " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.CorporationId, true);
            queryBuilder += "   = " + queryBuilder.FormatParam(m_corpoId);
            queryBuilder += "   AND " + Column("t", ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId);
            queryBuilder += "   = " + ((int)TitleAndFunctionSystemID.Director).ToString();

            // Overlap test: keep a mandate that ends on or after StartDate and starts before
            // EndDate, with NULL ends counting as open. A mandate ending exactly on StartDate is
            // kept; one starting exactly on EndDate is dropped.
            if (StartDate.HasValue) {
                queryBuilder += "   AND (";
                queryBuilder += "   " + Column(CorporateEntities.CorpoActor, LifetimeAttributes.End, true) + " is NULL OR ";
                queryBuilder += "   " + Column(CorporateEntities.CorpoActor, LifetimeAttributes.End, true) + " >= " + queryBuilder.FormatParam(StartDate);
                queryBuilder += "       )";
            }
            if (EndDate.HasValue) {
                queryBuilder += "   AND (";
                queryBuilder += "   " + Column(CorporateEntities.CorpoActor, LifetimeAttributes.Start, true) + " is NULL OR ";
                queryBuilder += "   " + Column(CorporateEntities.CorpoActor, LifetimeAttributes.Start, true) + " < " + queryBuilder.FormatParam(EndDate);
                queryBuilder += "       )";
            }

            queryBuilder += "   AND " + Column(CorporateEntities.CorpoActor, TrackingAttributes.Deleted, true);
            queryBuilder += "   = " + queryBuilder.FormatParam(false);

            // apply the filters
            if (criteria != null && !criteria.IsEmpty) {
                queryBuilder += "AND ";
                queryBuilder += "(" + criteria.ToString(this) + ")";
            }

            // sort
            queryBuilder += "ORDER BY " + Column(DirectorReportAttributes.StartDate) + ", " + Column(StandardAttributes.Id);
            return queryBuilder;
        }

        /// <summary>
        /// concat skips NULL arguments, and trim strips the edge spaces left by the missing parts.
        /// Example: a physical actor 'First' 'Last' gives 'First Last ', trimmed to 'First Last'; a
        /// moral actor 'Corp' gives '  Corp', trimmed to 'Corp'.
        /// </summary>
        private string BuildNaturalNameQuery(string physicalTable, string moralTable)
        {
            return "trim(both ' ' from concat("
                + Column(physicalTable, BusinessEntity.PhysicalActor, PhysicalActorAttributes.FirstName)
                + ",' '," + Column(physicalTable, BusinessEntity.PhysicalActor, PhysicalActorAttributes.LastName)
                + ",' '," + Column(moralTable, BusinessEntity.MoralActor, MoralActorAttributes.Name)
                + "))";
        }

        /// <summary>
        /// A negative function value is looked up in the system strings and any other value in the
        /// user strings. Both lookups are keyed by type, string id, m_language and not deleted. A
        /// missing function item makes the value NULL, so the ELSE lookup finds nothing and
        /// Position is NULL.
        /// </summary>
        private string BuildPositionQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "(SELECT CASE WHEN " + Column("f", ListEntity.ClassificationItem, ClassificationItemAttributes.Value) + " < 0";
            queryBuilder += "THEN (SELECT ";
            queryBuilder += "      " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Value);
            queryBuilder += "        FROM " + TableName(ListEntity.SystemString) + " sst";
            queryBuilder += "       WHERE " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Type) + " = " + queryBuilder.FormatParam("classification_item_value");
            queryBuilder += "         AND " + Column("sst", ListEntity.SystemString, SystemStringAttributes.StringId) + " = " + Column("f", ListEntity.ClassificationItem, ClassificationItemAttributes.Value);
            queryBuilder += "         AND " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Language) + " = " + queryBuilder.FormatParam(m_language);
            queryBuilder += "         AND " + Column("sst", ListEntity.SystemString, TrackingAttributes.Deleted) + " = " + queryBuilder.FormatParam(false) + " )";
            queryBuilder += "ELSE (SELECT ";
            queryBuilder += "      " + Column("ust", ListEntity.UserString, UserStringAttributes.Value);
            queryBuilder += "        FROM " + TableName(ListEntity.UserString) + " ust";
            queryBuilder += "       WHERE " + Column("ust", ListEntity.UserString, UserStringAttributes.Type) + " = " + queryBuilder.FormatParam("classification_item_value");
            queryBuilder += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.StringId) + " = " + Column("f", ListEntity.ClassificationItem, ClassificationItemAttributes.Value);
            queryBuilder += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.Language) + " = " + queryBuilder.FormatParam(m_language);
            queryBuilder += "         AND " + Column("ust", ListEntity.UserString, TrackingAttributes.Deleted) + " = " + queryBuilder.FormatParam(false) + " )";
            queryBuilder += "END)" + As(DirectorReportAttributes.Position);
            // Trailing semicolons are trimmed because the text is spliced into BuildLoadQuery's
            // select list.
            return queryBuilder.CommandText.TrimEnd(';');
        }

        internal override void DoLoad(QueryBuilder query, StorageAttributesMapper attributeMappings, out List<JCAttributeCollection> rows)
        {
            base.DoLoad(query, attributeMappings, out rows);
            // Rows are reworked only when GroupByDate is set and rows came back; otherwise the
            // base result passes through unchanged.
            if (rows != null && GroupByDate)
            {
                // group dates
                List<JCAttributeCollection> groupedRows = new List<JCAttributeCollection>();
                // For each actor, every range DateRange.Merge returns from that actor's dates
                // becomes a clone of the actor's first row with the merged start and end. All
                // other columns, including id and position, therefore come from that first row.
                foreach (var group in rows.GroupBy(x => x[DirectorReportAttributes.ActorId]))
                {
                    foreach (var item in DateRange.Merge(group.Select(x => new DateRange(x[DirectorReportAttributes.StartDate].CastTo<DateTime?>(), x[DirectorReportAttributes.EndDate].CastTo<DateTime?>()))))
                    {
                        JCAttributeCollection row = group.First().Clone();
                        row[DirectorReportAttributes.StartDate] = item.Start;
                        row[DirectorReportAttributes.EndDate] = item.End;
                        groupedRows.Add(row);
                    }
                }
                rows = groupedRows;
            }
        }

        #endregion
    }
}
