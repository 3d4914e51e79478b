/*
 * Builds the SQL for a per-batch report over the scheduled-update table: one row for each non-null
 * update batch key among non-system rows. Each row holds the batch's destination environment key,
 * the batch it depends on, and counts of rows in scheduled, done and failed states. BuildLoadQuery
 * selects every report column, BuildAttributeQuery selects only the requested ones, and
 * BuildCountQuery counts the batches; all three share the same WHERE and GROUP BY. Each report
 * column except the batch key is a correlated subquery over the same table under the alias sub,
 * joined to the outer row on the batch key, so it can sit next to a GROUP BY on that key alone.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.Filter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    #pragma warning disable 0414
    /// <summary>
    /// A collector whose mapped attributes are the report columns in
    /// ScheduledUpdateReportAttributes, while its rows come from the scheduled-update table.
    /// </summary>
    internal class DAScheduledUpdateReport : DataAccessCollector
    {
        /// <summary>
        /// The same prefix is passed to the base collector and to ConstructMappings, so both use it
        /// for the report attributes.
        /// </summary>
        public const string c_Prefix = "sur";

        public DAScheduledUpdateReport(DbStorage storage)
        : base(storage, c_Prefix, typeof(ScheduledUpdateReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(ScheduledUpdateReportAttributes));
        }

        public string Language { get; set; }

        public override QueryBuilder BuildLoadQuery(ICriteria criteria,
                                                  SortDescriptor sortDescriptor,
                                                  int offset = 0,
                                                  int limit = 0)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            query += "SELECT ";
            // The batch key is the only plain column in the select list, which works because it is
            // also the single GROUP BY expression.
            query += Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey) + " AS " + Column(ScheduledUpdateReportAttributes.BatchKey) + ", ";
            query += BuildDestAppEnvKey() + ", ";
            query += BuildDependencyBatchKey() + ", ";
            query += BuildNumScheduled() + ", ";
            query += BuildNumUpdated() + ", ";
            query += BuildNumFailed();
            query += " FROM ";
            query += BuildVirtualTableQuery();
            query += " WHERE ";
            // System rows are excluded and rows without a batch key never form a group;
            // BuildCountQuery and BuildAttributeQuery repeat these two conditions so that totals
            // and pages stay in step.
            query += Column(MultiEntitiesEnum.ScheduledUpdate, TrackingAttributes.IsSystem) + " = " + query.FormatParam(false, false);
            query += " AND ";
            query += Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey) + " IS NOT NULL";

            // A null or empty criteria adds nothing; otherwise it is rendered against this
            // collector's mappings and joined with AND.
            if (criteria != null && !criteria.IsEmpty)
            {
                query += " AND ";
                query += criteria.ToString(this);
            }

            query += " GROUP BY ";
            query += Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey);

            // sortDescriptor must not be null, since its Count is read; with no sort keys the
            // batches come back ordered by batch key, which is unique per group, so offset and
            // limit pages are deterministic.
            if (sortDescriptor.Count == 0)
                query += " ORDER BY " + Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey);
            else
                AppendSortExpression(query, null, sortDescriptor);

            AppendOffsetLimit(query, offset, limit);

            return query;
        }
        /// <summary>
        /// The grouped batches are counted in an outer query, so this returns a single total: the
        /// number of batches.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            // The inner query needs no aggregate columns; it only has to yield one row per batch
            // for the outer COUNT.
            query += "SELECT COUNT(*) FROM (SELECT ";
            query += Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey);
            query += " FROM ";
            query += BuildVirtualTableQuery();
            query += " WHERE ";
            query += Column(MultiEntitiesEnum.ScheduledUpdate, TrackingAttributes.IsSystem) + " = " + query.FormatParam(false, false);
            query += " AND ";
            query += Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey) + " IS NOT NULL";

            if (criteria != null && !criteria.IsEmpty)
            {
                query += " AND ";
                query += criteria.ToString(this);
			}

            query += " GROUP BY ";
            query += Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey);
            // A subquery in FROM needs an alias in dialects such as PostgreSQL, so the grouped
            // rows are named batches.
            query += ") AS batches";

            return query;
        }

        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes,
                                                ICriteria criteria,
                                                SortDescriptor sortDescriptor,
                                                int offset = 0,
                                                int limit = 0)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            // prepare SELECT ...
            query += "SELECT ";
            // Tracks whether a separator is needed, so the select items are joined by commas in
            // the order the attributes are given.
            bool first = true;
            foreach (Enum att in attributes)
            {
                if (!first)
                    query += ", ";
                else
                    first = false;

                // Each recognised report attribute maps to the same fragment that BuildLoadQuery
                // uses; for example, asking for NumFailed and then BatchKey yields the failed
                // count first and the batch key second.
                if (att.Equals(ScheduledUpdateReportAttributes.BatchKey))
	                query += Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey) + " AS " + Column(ScheduledUpdateReportAttributes.BatchKey);
                else if (att.Equals(ScheduledUpdateReportAttributes.DestAppEnvKey))
	                query += BuildDestAppEnvKey();
                else if (att.Equals(ScheduledUpdateReportAttributes.DependencyBatchKey))
	                query += BuildDependencyBatchKey();
                else if (att.Equals(ScheduledUpdateReportAttributes.NumScheduled))
	                query += BuildNumScheduled();
                else if (att.Equals(ScheduledUpdateReportAttributes.NumDone))
	                query += BuildNumUpdated();
                else if (att.Equals(ScheduledUpdateReportAttributes.NumFailed))
	                query += BuildNumFailed();
       		}

            // prepare FROM ...
            query += " FROM ";
            query += BuildVirtualTableQuery();

            query += " WHERE ";
            query += Column(MultiEntitiesEnum.ScheduledUpdate, TrackingAttributes.IsSystem) + " = " + query.FormatParam(false, false);
            query += " AND ";
            query += Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey) + " IS NOT NULL";

            if (criteria != null && !criteria.IsEmpty)
            {
                query += " AND ";
                query += criteria.ToString(this);
            }

            query += " GROUP BY ";
            query += Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey);

            // Uses the same default ordering and paging as BuildLoadQuery.
            if (sortDescriptor.Count == 0)
                query += " ORDER BY " + Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey);
            else
                AppendSortExpression(query, null, sortDescriptor);

            AppendOffsetLimit(query, offset, limit);

            return query;
        }
        
        public override string BuildVirtualTableQuery()
        {
            // The virtual table is just the scheduled-update table name, so the report queries
            // read that table directly with no join; trailing semicolons are trimmed so the name
            // can be spliced into a larger query.
            QueryBuilder virtualTableQuery = Storage.CreateQueryBuilder();

            virtualTableQuery += TableName(MultiEntitiesEnum.ScheduledUpdate);

            // remove ';'
            return (virtualTableQuery.CommandText.TrimEnd(';'));
        }
        
        private string BuildDestAppEnvKey()
        {
            QueryBuilder query = Storage.CreateQueryBuilder();
            
            // In this correlated subquery, sub rows are matched on the outer row's batch key. If a
            // batch holds several destination keys, LIMIT 1 returns one of them with no ordering
            // to decide which. The result is aliased as the report's DestAppEnvKey column.
            query += "(SELECT distinct(";
            query += Column("sub", MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.DestAppEnvKey);
			query += ") FROM ";
			query += TableName(MultiEntitiesEnum.ScheduledUpdate) + " AS sub";
			query += " WHERE ";
			query += Column("sub", MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey) + " = " + Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey);
			query += " LIMIT 1) AS ";
			query += Column(ScheduledUpdateReportAttributes.DestAppEnvKey);
				
            // Trims any trailing semicolon the builder leaves, so the fragment can sit inside the
            // outer SELECT.
            return (query.CommandText.TrimEnd(';'));
        }

        private string BuildDependencyBatchKey()
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            // Has the same shape as BuildDestAppEnvKey and returns one depends-on batch key for
            // the outer batch.
            query += "(SELECT distinct(";
            query += Column("sub", MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.DependsOnUpdateBatchKey);
			query += ") FROM ";
			query += TableName(MultiEntitiesEnum.ScheduledUpdate) + " AS sub";
			query += " WHERE ";
			query += Column("sub", MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey) + " = " + Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey);
			query += " LIMIT 1) AS ";
			query += Column(ScheduledUpdateReportAttributes.DependencyBatchKey);

            return (query.CommandText.TrimEnd(';'));
        }
        
        private string BuildNumScheduled()
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            // Counts the rows of the batch whose state is 0, 1 or 2, skipping rows whose entity
            // key is CHECK_UPDATE.
            query += "(SELECT count(*)";
			query += " FROM ";
			query += TableName(MultiEntitiesEnum.ScheduledUpdate) + " AS sub";
			query += " WHERE ";
			query += Column("sub", MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey) + " = " + Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey);
			query += " AND ";
			// The excluded key is passed through FormatParam rather than spliced in as text.
			query += Column("sub", MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.EntityKey) + " <> " + query.FormatParam("CHECK_UPDATE", false);
			query += " AND ";
			query += Column("sub", MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateState) + " IN (0,1,2)";
			query += ") AS ";
			query += Column(ScheduledUpdateReportAttributes.NumScheduled);
            
            return (query.CommandText.TrimEnd(';'));
        }
        
        /// <summary>
        /// For a batch holding rows in states 0, 3, 3 and 4 plus a CHECK_UPDATE row in state 3, the
        /// report shows 1 scheduled, 2 done and 1 failed.
        /// </summary>
        private string BuildNumUpdated()
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            query += "(SELECT count(*)";
			query += " FROM ";
			query += TableName(MultiEntitiesEnum.ScheduledUpdate) + " AS sub";
			query += " WHERE ";
			query += Column("sub", MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey) + " = " + Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey);
			query += " AND ";
			query += Column("sub", MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.EntityKey) + " <> " + query.FormatParam("CHECK_UPDATE", false);
			query += " AND ";
			// The state value is concatenated directly into the SQL, unlike the CHECK_UPDATE key.
			query += Column("sub", MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateState) + " = " + 3;
			query += ") AS ";
			query += Column(ScheduledUpdateReportAttributes.NumDone);
            
            return (query.CommandText.TrimEnd(';'));
        }
        
        private string BuildNumFailed()
        {
            // Differs from BuildNumUpdated only in the state compared, 4 instead of 3, and in the
            // result alias.
            QueryBuilder query = Storage.CreateQueryBuilder();

            query += "(SELECT count(*)";
			query += " FROM ";
			query += TableName(MultiEntitiesEnum.ScheduledUpdate) + " AS sub";
			query += " WHERE ";
			query += Column("sub", MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey) + " = " + Column(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateBatchKey);
			query += " AND ";
			query += Column("sub", MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.EntityKey) + " <> " + query.FormatParam("CHECK_UPDATE", false);
			query += " AND ";
			query += Column("sub", MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateState) + " = " + 4;
			query += ") AS ";
			query += Column(ScheduledUpdateReportAttributes.NumFailed);

            return (query.CommandText.TrimEnd(';'));
        }
    }
}
