/*
 * Supplies the employee-oriented parts of a TEC aging aggregate query for the
 * DATECAgingBaseAggregate base: the FROM clause with its joins and the SUM expressions for the
 * TEC, fee and outlay totals. Every sum wraps the same billing-amount expression from
 * GetBillingAmount, a scalar call to ledger.activity_time_billing that is built once and cached in
 * m_BillingAmountQuery. That expression names columns of the activity, activity definition and
 * activity time tables, so it is valid only in a query whose FROM comes from AppendFromTable.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataAccess
{
    class DATECAgingByEmployeeAggregate : DATECAgingBaseAggregate
    {
        /// <summary>
        /// Empty until GetBillingAmount first runs; after that it holds the built billing
        /// expression for the life of the object.
        /// </summary>
        protected string m_BillingAmountQuery = "";

        public DATECAgingByEmployeeAggregate( DbStorage storage )
            : base( storage )
        {
        }

        public string Language { get; set; }

        /// <summary>
        /// Inner JOINs drop activities with no event row, definition, matter or office. LEFT JOINs
        /// keep activities whose fee, classification, actors or invoice are missing, with NULLs in
        /// those columns.
        /// </summary>
        protected override void AppendFromTable( QueryBuilder queryBuilder )
        {
            queryBuilder += TableName( IndexedDataEntity.Activity );
            queryBuilder += "JOIN " + TableName( EventEntity.Activity ) + " ON " + Column( EventEntity.Activity, StandardAttributes.Id, true ) + " = " + Column( IndexedDataEntity.Activity, StandardAttributes.Id, true );
            // The deleted test sits in the ON clause rather than in WHERE, so an activity whose
            // time entries are all deleted still appears once with NULL time columns. An activity
            // with several live time entries yields one row per entry, and each sum adds every
            // entry's amount.
            queryBuilder += "LEFT JOIN " + TableName( EventEntity.ActivityTime ) + " ON " + Column( EventEntity.ActivityTime, ActivityTimeAttributes.ActivityId, true ) + " = " + Column( IndexedDataEntity.Activity, StandardAttributes.Id, true ) + " AND " + Column( EventEntity.ActivityTime, TrackingAttributes.Deleted, true ) + " = false ";
            queryBuilder += "LEFT JOIN " + TableName( BusinessEntity.Fee ) + " ON " + Column( BusinessEntity.Fee, StandardAttributes.Id, true ) + " = " + Column( EventEntity.ActivityTime, ActivityTimeAttributes.FeeId, true );
            queryBuilder += "JOIN " + TableName( EventEntity.ActivityDefinition ) + " ON " + Column( EventEntity.ActivityDefinition, StandardAttributes.Id, true ) + " = " + Column( IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true );
            queryBuilder += "LEFT JOIN " + TableName( ListEntity.ClassificationItem ) + " ON " + Column( EventEntity.ActivityDefinition, ActivityDefinitionAttributes.CodeType, true ) + " = " + Column( ListEntity.ClassificationItem, StandardAttributes.Id, true );
            queryBuilder += "JOIN " + TableName( IndexedDataEntity.Matter ) + " ON " + Column( IndexedDataEntity.Matter, StandardAttributes.Id, true ) + " = " + Column( IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true );
            queryBuilder += "JOIN " + TableName( BusinessEntity.InfoBureau ) + " ON " + Column( BusinessEntity.InfoBureau, StandardAttributes.Id, true ) + " = " + Column( IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true );
            queryBuilder += "LEFT JOIN " + TableName( IndexedDataEntity.Actor ) + " AS client_actor ON " + Column( "client_actor", IndexedDataEntity.Actor, StandardAttributes.Id ) + " = " + Column( IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true );
            queryBuilder += "LEFT JOIN " + TableName( IndexedDataEntity.Actor ) + " AS tea ON " + Column( "tea", IndexedDataEntity.Actor, StandardAttributes.Id ) + " = " + Column( EventEntity.ActivityTime, ActivityTimeAttributes.ActorId, true );
            // The assignee id column is an array and [1] takes its first element, since PostgreSQL
            // arrays are 1-based; other assignees are not joined.
            queryBuilder += "LEFT JOIN " + TableName( IndexedDataEntity.Actor ) + " AS faa ON " + Column( "faa", IndexedDataEntity.Actor, StandardAttributes.Id ) + " = " + Column( IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds, true ) + "[1]";
            queryBuilder += "LEFT JOIN " + TableName( IndexedDataEntity.Actor ) + " AS erd_actor ON " + Column( "erd_actor", IndexedDataEntity.Actor, StandardAttributes.Id ) + " = " + Column( IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true );
            queryBuilder += "LEFT JOIN " + TableName( IndexedDataEntity.SubLedgerTransaction ) + " ON " + Column( IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true ) + " = " + Column( IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, true );
            // The method ends inside the WHERE clause: it writes WHERE and then the base class's
            // default conditions.
            queryBuilder += " WHERE ";

            AppendDefaultWhere( queryBuilder );
        }

        /// <summary>
        /// With no bounds the sum covers every row; with either bound set, rows outside the range
        /// add 0.
        /// </summary>
        protected override void AppendTecSum( QueryBuilder queryBuilder, DateTime? start, DateTime? end, TECAgingAggregateAttributes asAttribute )
        {
            queryBuilder += "SUM( ";

            if( start.HasValue || end.HasValue )
            {
                queryBuilder += "CASE WHEN ";

                if( end.HasValue )
                {
                    // Adding a day to end and comparing with < makes the end day inclusive: an end
                    // at midnight of day D admits every TecDate before midnight of day D+1.
                    queryBuilder += Column( IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate, true ) + " < " + queryBuilder.FormatParam( end.Value.AddDays( 1 ) );
                }
                if( start.HasValue && end.HasValue )
                {
                    queryBuilder += " AND ";
                }
                if( start.HasValue )
                {
                    queryBuilder += Column( IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate, true ) + " >= " + queryBuilder.FormatParam( start.Value );
                }

                queryBuilder += " THEN ( ";
            }

            // The billing expression is the only value summed; the CASE around it only turns rows
            // outside the date range into 0.
            queryBuilder += GetBillingAmount();

            if( start.HasValue || end.HasValue )
            {
                queryBuilder += ") ELSE 0 END";
            }
            queryBuilder += ") AS " + Column( asAttribute );
        }

        protected override void AppendFeeSum( QueryBuilder queryBuilder, TECAgingAggregateAttributes asAttribute )
        {
            queryBuilder += "SUM( ";

            // A NULL IsOutlay fails both this "= false" test and the "= true" test in
            // AppendOutlaySum, so such rows count toward neither sum.
            queryBuilder += "CASE WHEN " + Column( EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true ) + " = " + queryBuilder.FormatParam( false ) + " THEN ";

            queryBuilder += GetBillingAmount();

            queryBuilder += " ELSE 0 END";

            queryBuilder += ") AS " + Column( asAttribute );
        }

        protected override void AppendOutlaySum( QueryBuilder queryBuilder, TECAgingAggregateAttributes asAttribute )
        {
            queryBuilder += "SUM( ";

            queryBuilder += "CASE WHEN " + Column( EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true ) + " = " + queryBuilder.FormatParam( true ) + " THEN ";

            queryBuilder += GetBillingAmount();

            queryBuilder += " ELSE 0 END";

            queryBuilder += ") AS " + Column( asAttribute );
        }

        /// <summary>
        /// The arguments are column references, not values, so the text is the same for every row
        /// and every call and can be cached after it is first built.
        /// </summary>
        internal string GetBillingAmount()
        {
            if( String.IsNullOrEmpty( m_BillingAmountQuery ) )
            {
                QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();

                // The function receives the activity, its definition, the activity's Debours and
                // Honoraires, and the time entry's id, elapsed time and fee rate. The time columns
                // are NULL when the LEFT JOIN found no live time entry.
                queryBuilder += "(SELECT ledger.activity_time_billing(";
                queryBuilder += Column( IndexedDataEntity.Activity, StandardAttributes.Id, true ) + ",";
                queryBuilder += Column( EventEntity.ActivityDefinition, StandardAttributes.Id, true ) + ",";
                queryBuilder += Column( IndexedDataEntity.Activity, IndexedActivityAttributes.Debours, true ) + ",";
                queryBuilder += Column( IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires, true ) + ",";
                queryBuilder += Column( EventEntity.ActivityTime, StandardAttributes.Id, true ) + ",";
                queryBuilder += Column( EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime, true ) + ",";
                queryBuilder += Column( EventEntity.ActivityTime, ActivityTimeAttributes.FeeRate, true ) + ") )";

                // Trailing semicolons are trimmed because this text is spliced into SUM and CASE
                // expressions.
                m_BillingAmountQuery = queryBuilder.CommandText.TrimEnd( ';' );
            }

            return m_BillingAmountQuery;
        }
    }
}
