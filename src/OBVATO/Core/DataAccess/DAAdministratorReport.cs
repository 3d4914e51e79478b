/*
 * Builds and post-processes an administrator report for one corporation. The query reads
 * corporate-actor records and joins the actor for its id and the physical or moral actor for a
 * display name. It joins the title classification item, whose system id must be in the configured
 * list, and the function item, which feeds a localized position label. StartDate and EndDate must
 * be set before BuildLoadQuery; they keep only terms overlapping that window. GroupByDate must be
 * set before DoLoad, which then collapses each actor's rows into one row per date range returned
 * by DateRange.Merge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;


namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// This class was created to abstract the Load queries and return a 
    /// administrator reports
    /// </summary>
    internal class DAAdministratorReport : DataAccessCollector
    {
        private int m_corpoId;
        private string m_language;
        /// <summary>
        /// System ids matched against the title item (alias t) in the WHERE clause. A null argument
        /// falls back to DirectorAndDerivatives, but an empty array is kept as given.
        /// </summary>
        private int[] m_FunctionSystemIds;
        /// <summary>
        /// Initializes a new DAAdministratorReport instance.
        /// </summary>
        /// <param name="storage">
        /// DBStorage obj.
        /// </param>
        public DAAdministratorReport(DbStorage storage, int corporationId, string language, int[] functionSystemIds = null)
            : base(storage, "adr", typeof(AdministratorReportAttributes))
        {
            this.m_corpoId = corporationId;
            this.m_language = language;
            // Off by default, so DoLoad returns one row per corporate-actor record unless a caller
            // opts in.
            this.GroupByDate = false; 
            this.m_FunctionSystemIds = functionSystemIds == null ? CorpoActorTitleAndFunctionIds.DirectorAndDerivatives : functionSystemIds;
        }

        public bool GroupByDate { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

       

        /// <summary>
        /// Entry point for constructing the select queries.
        /// </summary>
        /// <param name="criteria">Specifies the search criteria.</param>
        /// <param name="sortDescriptor">Specifies sort order and direction.</param>
        /// <param name="offset">Specifies starting offset.</param>
        /// <param name="limit"> Number of rows to retrieve.</param>
        /// <returns>Query builder</returns>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder commandParameters = Storage.CreateQueryBuilder();

            commandParameters += "SELECT " + Column(CorporateEntities.CorpoActor, StandardAttributes.Id, true) + As(StandardAttributes.Id);
            commandParameters += "      ," + Column("a", BusinessEntity.Actor, StandardAttributes.Id) + As(AdministratorReportAttributes.ActorId);
            // Both name sources are LEFT JOINed, so this expression combines whichever of the
            // physical-actor and moral-actor columns the row matched.
            commandParameters += "      ," + BuildNaturalNameQuery("p", "m") + As(AdministratorReportAttributes.Name);
            commandParameters += "      ," + BuildPositionQuery();
            commandParameters += "      ," + Column(CorporateEntities.CorpoActor, LifetimeAttributes.Start, true) + As(AdministratorReportAttributes.StartDate);
            commandParameters += "      ," + Column(CorporateEntities.CorpoActor, LifetimeAttributes.End, true) + As(AdministratorReportAttributes.EndDate);

            commandParameters += "FROM " + TableName(CorporateEntities.CorpoActor);

            // Inner join: corporate-actor rows with no matching actor record are dropped from the
            // report.
            commandParameters += "JOIN " + TableName(BusinessEntity.Actor) + " a";
            commandParameters += "   ON " + Column("a", BusinessEntity.Actor, StandardAttributes.Id);
            commandParameters += "       = " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId, true);


            // The physical and moral actor tables are both LEFT JOINed on the same actor id, so a
            // row survives whichever kind of actor it is.
            commandParameters += "LEFT JOIN " + TableName(BusinessEntity.PhysicalActor) + " p";
            commandParameters += "   ON " + Column("p", BusinessEntity.Actor, StandardAttributes.Id);
            commandParameters += "       = " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId, true);

            commandParameters += "LEFT JOIN " + TableName(BusinessEntity.MoralActor) + " m";
            commandParameters += "   ON " + Column("m", BusinessEntity.Actor, StandardAttributes.Id);
            commandParameters += "       = " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId, true);

           
            // Inner join on the title item is required because the WHERE clause filters on its
            // system id; rows without a matching title are excluded.
            commandParameters += "JOIN " + TableName(ListEntity.ClassificationItem) + " t";
            commandParameters += "   ON " + Column("t", ListEntity.ClassificationItem, StandardAttributes.Id);
            commandParameters += "       = " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.TitleId, true);

            // LEFT JOIN so records without a function stay in the report. f is then NULL, the CASE
            // test is unknown, the ELSE branch runs and its lookup matches no string, so Position
            // comes back NULL.
            commandParameters += "LEFT JOIN " + TableName(ListEntity.ClassificationItem) + " f";
            commandParameters += "   ON " + Column("f", ListEntity.ClassificationItem, StandardAttributes.Id);
            commandParameters += "       = " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.FunctionId, true);

            commandParameters += "WHERE";
            commandParameters += "   " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.CorporationId, true);
            commandParameters += "   = " + commandParameters.FormatParam(m_corpoId);
            commandParameters += "   AND " + Column("t", ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId);
            commandParameters += "  in " + commandParameters.FormatParam(m_FunctionSystemIds, true);

            // Keeps a term that is still open (no end) or ends on or after StartDate. A term
            // ending exactly on StartDate is included because the comparison is >=.
            if (StartDate.HasValue)
            {
                commandParameters += "   AND (";
                commandParameters += "   " + Column(CorporateEntities.CorpoActor, LifetimeAttributes.End, true) + " is NULL OR ";
                commandParameters += "   " + Column(CorporateEntities.CorpoActor, LifetimeAttributes.End, true) + " >= " + commandParameters.FormatParam(StartDate);
                commandParameters += "       )";
            }

            // Keeps a term with no start or one starting strictly before EndDate. Together with
            // the StartDate check, a term starting exactly on EndDate is dropped.
            if (EndDate.HasValue)
            {
                commandParameters += "   AND (";
                commandParameters += "   " + Column(CorporateEntities.CorpoActor, LifetimeAttributes.Start, true) + " is NULL OR ";
                commandParameters += "   " + Column(CorporateEntities.CorpoActor, LifetimeAttributes.Start, true) + " < " + commandParameters.FormatParam(EndDate);
                commandParameters += "       )";
            }

            // Rows flagged as deleted are never reported, whatever criteria is passed.
            commandParameters += "   AND " + Column(CorporateEntities.CorpoActor, TrackingAttributes.Deleted, true);
            commandParameters += "   = " + commandParameters.FormatParam(false);
            // where criteria
            if (criteria != null && !criteria.IsEmpty)
            {
                // The caller's criteria is wrapped in parentheses so any OR inside it stays
                // grouped and cannot widen past the corporation, title, date and deleted filters
                // above.
                commandParameters += "AND ";
                commandParameters += "(" + criteria.ToString(this) + ")";
            }

           
            // The sortDescriptor, offset and limit arguments are not used here. Ordering is always
            // by start date, then record id, so rows sharing a start date still come back in a
            // fixed order.
            commandParameters += "ORDER BY " + Column(AdministratorReportAttributes.StartDate) + ", " + Column(StandardAttributes.Id);
            return commandParameters;
        }

       
        /// <summary>
        /// Joins first name, last name and moral name with single spaces, then trims spaces from
        /// both ends. The table aliases are passed in so the expression follows the aliases used in
        /// the FROM clause.
        /// </summary>
        private string BuildNaturalNameQuery(string physicalTable, string moralTable)
        {
            return "trim(both ' ' from concat(" + Column(physicalTable, BusinessEntity.PhysicalActor, PhysicalActorAttributes.FirstName) + ",' '," + Column(physicalTable, BusinessEntity.PhysicalActor, PhysicalActorAttributes.LastName) + ",' '," + Column(moralTable, BusinessEntity.MoralActor, MoralActorAttributes.Name) + "))";
        }


        /// <summary>
        /// Returns a parenthesized CASE expression aliased as Position, keyed on the function
        /// item's value. A negative value is looked up in the system string table and any other
        /// value in the user string table. For example, a value of -3 reads the system string whose
        /// StringId is -3. Both lookups require type classification_item_value, the report language
        /// and a non-deleted row. Trailing semicolons are trimmed from the command text so it can
        /// sit inside the outer SELECT list.
        /// </summary>
        private string BuildPositionQuery()
        {
            QueryBuilder builder = Storage.CreateQueryBuilder();

            builder += "(SELECT CASE WHEN " + Column("f", ListEntity.ClassificationItem, ClassificationItemAttributes.Value) + " < 0";
            builder += "THEN (SELECT ";
            builder += "      " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Value);
            builder += "        FROM " + TableName(ListEntity.SystemString) + " sst";
            builder += "       WHERE " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Type) + " = " + builder.FormatParam("classification_item_value");
            builder += "         AND " + Column("sst", ListEntity.SystemString, SystemStringAttributes.StringId) + " = " + Column("f", ListEntity.ClassificationItem, ClassificationItemAttributes.Value);
            builder += "         AND " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Language) + " = " + builder.FormatParam(m_language);
            builder += "         AND " + Column("sst", ListEntity.SystemString, TrackingAttributes.Deleted) + " = " + builder.FormatParam(false) + " )";

            builder += "ELSE (SELECT ";
            builder += "      " + Column("ust", ListEntity.UserString, UserStringAttributes.Value);
            builder += "        FROM " + TableName(ListEntity.UserString) + " ust";
            builder += "       WHERE " + Column("ust", ListEntity.UserString, UserStringAttributes.Type) + " = " + builder.FormatParam("classification_item_value");
            builder += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.StringId) + " = " + Column("f", ListEntity.ClassificationItem, ClassificationItemAttributes.Value);
            builder += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.Language) + " = " + builder.FormatParam(m_language);
            builder += "         AND " + Column("ust", ListEntity.UserString, TrackingAttributes.Deleted) + " = " + builder.FormatParam(false) + " )";
            builder += "END)" + As(AdministratorReportAttributes.Position);

            return builder.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Loads rows through the base class, then, only when GroupByDate is set, rebuilds the list
        /// per actor. Rows are grouped by ActorId in first-appearance order. Each group's start/end
        /// pairs go through DateRange.Merge, and one row is emitted per returned range with its
        /// dates replaced.
        /// </summary>
        internal override void DoLoad(QueryBuilder query, StorageAttributesMapper attributeMappings, out List<JCAttributeCollection> rows)
        {
            base.DoLoad(query, attributeMappings, out rows);
            // A null result or GroupByDate off leaves the base rows untouched.
            if (rows != null && GroupByDate)
            {
                List<JCAttributeCollection> result = new List<JCAttributeCollection>();
                foreach (IGrouping<object, JCAttributeCollection> g in rows.GroupBy(x => x[AdministratorReportAttributes.ActorId]))
                {

                    foreach (DateRange dr in DateRange.Merge(g.Select(x => new DateRange(x[AdministratorReportAttributes.StartDate].CastTo<DateTime?>(), x[AdministratorReportAttributes.EndDate].CastTo<DateTime?>()))))
                    {
                        // Every column except the two dates comes from the group's first row.
                        // Because the query orders by start date, that is the actor's
                        // earliest-starting record.
                        JCAttributeCollection cloned = g.First().Clone();
                        cloned[AdministratorReportAttributes.StartDate] = dr.Start;
                        cloned[AdministratorReportAttributes.EndDate] = dr.End;
                        result.Add(cloned);
                    }

                }
                // The out parameter is replaced, so callers see only the regrouped rows.
                rows = result;
            }
        }
    }
}
