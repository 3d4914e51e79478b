/*
 * Lists time-and-expense activity rows for a report, each activity joined with its matter, the
 * matter's info bureau, its activity definition and, where one exists, the sub-ledger transaction
 * of its invoice. BuildVirtualTableQuery renders that join once as text, and the load, count and
 * attribute queries all select from it with the same optional WHERE, so the count matches the rows
 * the load query pages through. Load and attribute queries sort by TEC date descending unless sort
 * keys are given, then apply offset and limit. Protected and public helpers build employee and
 * total expressions over shared alias names, and GetAllowedEmployeeCriteria turns an employee list
 * into an assignee filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Collector data access under the "tecr" prefix whose columns are TECReportAttributes.
    /// </summary>
    internal class DATECReport : DataAccessCollector
    {
        #region Constants

        public const string c_Prefix = "tecr";
        public const string c_TaxGroupClassificationAlias = "tgc";
        /// <summary>
        /// Alias names for the three actor joins; queries that use the employee helpers must join
        /// the actor table under exactly these names, as DAInvoicedActivityAggregate does.
        /// </summary>
        public const string c_TimeEntryActorAlias = "tea";
        public const string c_FirstAssigneeActorAlias = "faa";
        public const string c_ERDActorAlias = "erd_actor";

        #endregion

        #region Constructor

        public DATECReport(DbStorage storage)
            : base(storage, c_Prefix, typeof(TECReportAttributes))
        {
            // Maps the TECReportAttributes columns under this prefix so criteria and sorts can be
            // rendered against them.
            ConstructMappings(c_Prefix, typeof(TECReportAttributes));
        }

        #endregion

        #region Virtual functions

        /// <summary>
        /// Selects activity, matter, info bureau and definition columns, each renamed to its report
        /// column, and ends the list with the computed total. sortDescriptor must be non-null
        /// because its Count is read directly.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            queryBuilder += Column(IndexedDataEntity.Activity, StandardAttributes.Id) + " AS " + Column(StandardAttributes.Id) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Description) + " AS " + Column(TECReportAttributes.Description) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId) + " AS " + Column(TECReportAttributes.MatterId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.TimeTableTemplateId) + " AS " + Column(TECReportAttributes.TimeTableTemplateId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId) + " AS " + Column(TECReportAttributes.DefinitionId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime) + " AS " + Column(TECReportAttributes.StartTime) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds) + " AS " + Column(TECReportAttributes.AssigneeActorIds) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.ClassificationDefIds) + " AS " + Column(TECReportAttributes.ClassificationDefIds) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.ClassificationItemIds) + " AS " + Column(TECReportAttributes.ClassificationItemIds) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.IsImmutable) + " AS " + Column(TECReportAttributes.IsImmutable) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId) + " AS " + Column(TECReportAttributes.InvoiceId) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.State) + " AS " + Column(TECReportAttributes.State) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate) + " AS " + Column(TECReportAttributes.TecDate) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.PlanifiedTime) + " AS " + Column(TECReportAttributes.PlanifiedTime) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.RealTime) + " AS " + Column(TECReportAttributes.RealTime) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires) + " AS " + Column(TECReportAttributes.Honoraires) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Quantity) + " AS " + Column(TECReportAttributes.Quantity) + ", ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Debours) + " AS " + Column(TECReportAttributes.Debours) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number) + " AS " + Column(TECReportAttributes.MatterNumber) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Type) + " AS " + Column(TECReportAttributes.MatterType) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode) + " AS " + Column(TECReportAttributes.PricingMode) + ", ";
            queryBuilder += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId) + " AS " + Column(TECReportAttributes.InfoBureauId) + ", ";
            queryBuilder += Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant) + " AS " + Column(TECReportAttributes.InfoBureauIdentifiant) + ", ";
            queryBuilder += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code) + " AS " + Column(TECReportAttributes.DefinitionCode) + ", ";
            queryBuilder += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay) + " AS " + Column(TECReportAttributes.IsOutlay) + ", ";
            queryBuilder += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable) + " AS " + Column(TECReportAttributes.IsFacturable) + ", ";
            queryBuilder += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsLegalFees) + " AS " + Column(TECReportAttributes.IsLegalFee) + ", ";
            queryBuilder += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.FeeLevelId) + " AS " + Column(TECReportAttributes.FeeLevel) + ", ";
            queryBuilder += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.TaxGroupTypeId) + " AS " + Column(TECReportAttributes.TaxGroupTypeId) + ", ";
            queryBuilder += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Color) + " AS " + Column(TECReportAttributes.CodeColor) + ", ";
            AppendTotalTEC(queryBuilder, TECReportAttributes.TotalTEC);
            queryBuilder += "FROM ";
            // The virtual table has no actor joins, so the employee coalesce helpers cannot be
            // used in this query.
            queryBuilder += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            // With no sort keys, the newest TEC dates come first; otherwise the caller's sort
            // fully replaces that default.
            if (sortDescriptor.Count == 0)
                queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate) + " DESC ";
            else
                AppendSortExpression(queryBuilder, null, sortDescriptor);

            // Offset and limit come after ORDER BY, so paging follows the chosen order.
            AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
        }

        /// <summary>
        /// Counts rows over the same virtual table and criteria as the load query, with no sort or
        /// paging, for use as a total row count.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT COUNT(*) FROM ";
            queryBuilder += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// Builds a narrower SELECT from a caller-chosen attribute list, with the same FROM, WHERE,
        /// sorting and paging rules as BuildLoadQuery.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";

            bool first = true;
            // The first flag puts a comma before every attribute except the first.
            foreach (var attribute in attributes)
            {
                if (!first)
                    queryBuilder += ", ";
                else
                    first = false;

                // Id and Description are the attributes matched here, each mapped to its activity
                // column and report alias.
                if(attribute.Equals(StandardAttributes.Id))
                    queryBuilder += Column(IndexedDataEntity.Activity, StandardAttributes.Id) + " AS " + Column(StandardAttributes.Id);

                else if(attribute.Equals(TECReportAttributes.Description))
                    queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Description) + " AS " + Column(TECReportAttributes.Description);
            }

            queryBuilder += "FROM ";
            queryBuilder += BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            if (sortDescriptor.Count == 0)
                queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate) + " DESC ";
            else
                AppendSortExpression(queryBuilder, null, sortDescriptor);

            AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
        }

        /// <summary>
        /// Returns the join as plain text so it can follow FROM in another query; trailing
        /// semicolons are trimmed from the builder's command text so the embedded text does not end
        /// the outer statement early.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            return (Storage.CreateQueryBuilder() + TableName(IndexedDataEntity.Activity) +
                $"JOIN {TableName(IndexedDataEntity.Matter)} ON {Column(IndexedDataEntity.Matter, StandardAttributes.Id)} = {Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId)}" +
                $"JOIN {TableName(BusinessEntity.InfoBureau)} ON {Column(BusinessEntity.InfoBureau, StandardAttributes.Id)} = {Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId)}" +
                $"JOIN {TableName(EventEntity.ActivityDefinition)} ON {Column(EventEntity.ActivityDefinition, StandardAttributes.Id)} = {Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId)}" +
                $"LEFT JOIN {TableName(IndexedDataEntity.SubLedgerTransaction)} ON {Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id)} = {Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId)}").CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Resolves an employee id as the first non-null of time-entry actor, first assignee and
        /// matter responsible actor. Example: with no time entry actor and first assignee 42, the
        /// result is 42 whatever the responsible actor is. The alias is optional, so the expression
        /// can also be used inside WHERE or GROUP BY.
        /// </summary>
        public void AppendEmployeeId(QueryBuilder queryBuilder, Enum alias = null)
        {
            queryBuilder += "coalesce(" +
                 Column(c_TimeEntryActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + "," +
                 Column(c_FirstAssigneeActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", " +
                 Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) +
            ")";

            if (alias != null)
                queryBuilder += " AS " + Column(alias);
        }

        /// <summary>
        /// Same fallback order as AppendEmployeeId but returns the actor name, so the name and id
        /// come from the same actor.
        /// </summary>
        protected void AppendEmployeeName(QueryBuilder queryBuilder, Enum alias = null)
        {
            queryBuilder += "coalesce(" +
                 Column(c_TimeEntryActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + "," +
                 Column(c_FirstAssigneeActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + ", " +
                 Column(c_ERDActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) +
            ")";

            if (alias != null)
                queryBuilder += " AS " + Column(alias);
        }

        /// <summary>
        /// Chooses per row between the outlay and fee amounts by the definition's outlay flag.
        /// Example: an outlay with Debours 120 and Honoraires 0 gives 120; a non-outlay with
        /// Honoraires 300 gives 300.
        /// </summary>
        protected void AppendTotalTEC(QueryBuilder queryBuilder, Enum alias = null)
        {
            queryBuilder += "(CASE WHEN " + Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay) + " THEN ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Debours) + " ELSE ";
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires) + " END)";

            if (alias != null)
                queryBuilder += " AS " + Column(alias);
        }

        /// <summary>
        /// Builds a filter that keeps activities whose assignee id array shares at least one id
        /// with the given employees, using the array overlap operator &amp;&amp;. Example:
        /// assignees {3,7} and employees [7,9] match, assignees {3} do not.
        /// </summary>
        public ICriteria GetAllowedEmployeeCriteria(IEnumerable<int> employees)
        {
            if (employees != null && employees.Any())
            {
                var builder = Storage.CreateQueryBuilder();
                builder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds) + " && " + builder.FormatParam(employees.ToArray(), false);
                // The expression is wrapped as a literal criterion with no attribute or value, and
                // its trailing semicolon is trimmed so it can be joined into a larger WHERE.
                return new Criterion(null, null, new Litteral(builder.CommandText.TrimEnd(';')), Criterion.Operators.Literal);
            }

            // A null or empty employee list gives null instead of a criterion, and the query
            // builders treat a null criteria as no filter.
            return null;
        }

        #endregion


    }
}
