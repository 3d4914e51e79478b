/*
 * Builds SQL for an account aging report with one row per client, or one row per supplier when
 * SupplierOnly is set. BuildVirtualTableQuery produces the joined row source, and that text ends
 * inside a WHERE clause with the default conditions. AppendSubQueryTable and BuildAttributeQuery
 * both select from that source, add criteria with AND, group by the client actor id and the client
 * or supplier id, and wrap the result as the derived table grp. BuildAttributeQuery writes only
 * the requested columns. It splits the criteria into a part applied before grouping and a part
 * applied to grp from outside, then adds offset and limit.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    class DAAccountClientReport : DAAccountAgingBaseReport
    {
        public DAAccountClientReport(DbStorage storage) : base(storage) { }

        /// <summary>
        /// Writes the subquery grp with every column into an existing builder. Each branch on
        /// SupplierOnly here has to agree with the join BuildVirtualTableQuery picks, because only
        /// one of the Supplier and Client tables is joined at a time.
        /// </summary>
        protected override void AppendSubQueryTable(QueryBuilder queryBuilder, ICriteria criteria, SortDescriptor sortDescriptor)
        {
            queryBuilder += "(SELECT ";

            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(AccountAgingReportAttributes.ClientId) + ", ";

            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(AccountAgingReportAttributes.ClientName) + ", ";

            if (SupplierOnly)
            {
                queryBuilder += Column(IndexedDataEntity.Supplier, IndexedSupplierAttributes.Number, true) + " AS " + Column(AccountAgingReportAttributes.ClientNumber) + ", ";
            }
            else
            {
                queryBuilder += Column(IndexedDataEntity.Client, IndexedClientAttributes.Number, true) + " AS " + Column(AccountAgingReportAttributes.ClientNumber) + ", ";
                // ERCId comes from the client's responsible actor and is only written on the
                // client path, so supplier rows have no ERCId column.
                queryBuilder += Column(IndexedDataEntity.Client, IndexedClientAttributes.ResponsibleActorId, true) + " AS " + Column(AccountAgingReportAttributes.ERCId) + ", ";
            }

            // The comma after the interval block belongs to it, so it is written only when
            // Intervals is set.
            if (Intervals != null)
            {
                AppendIntervalsSums(queryBuilder);
                queryBuilder += ", ";
            }
                        
            AppendAccountSum(queryBuilder: queryBuilder, start: null, end: null, asAttribute: AccountAgingReportAttributes.AgingTotal);
            queryBuilder += ", ";

            AppendProvisionSum(queryBuilder, AccountAgingReportAttributes.ProvBadDebt);
            queryBuilder += ", ";

            AppendCurrentBalanceCount(queryBuilder: queryBuilder, asAttribute: AccountAgingReportAttributes.BalanceCount);
            queryBuilder += ", ";

            // This is the last select item and has no trailing comma, because FROM follows
            // directly.
            AppendHasOpenCollection(queryBuilder, AccountAgingReportAttributes.HasOpenCollection);

            queryBuilder += " FROM ";
            queryBuilder += BuildVirtualTableQuery();

            // The virtual table text already ends inside WHERE with the default conditions, so
            // caller criteria are joined with AND rather than opening a new WHERE.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }

            // The unaggregated columns selected above come only from the client actor row and the
            // client or supplier row, which is why grouping uses those two ids. A new plain column
            // from another table would also need a GROUP BY entry.
            queryBuilder += " GROUP BY ";
            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
            if (SupplierOnly)
            {
                queryBuilder += Column(IndexedDataEntity.Supplier, StandardAttributes.Id, true);
            }
            else
            {
                queryBuilder += Column(IndexedDataEntity.Client, StandardAttributes.Id, true);
            }

            // A null descriptor leaves the groups unordered. An empty one falls back to ordering
            // by client or supplier number, and a non-empty one is written by
            // AppendSortExpression.
            if (sortDescriptor != null)
            {
                if (sortDescriptor.Count == 0)
                {
                    if (SupplierOnly)
                    {
                        queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Supplier, IndexedSupplierAttributes.Number, true);
                    }
                    else
                    {
                        queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Client, IndexedClientAttributes.Number, true);
                    }
                }
                else
                {
                    AppendSortExpression(queryBuilder, null, sortDescriptor);
                }
            }

            queryBuilder += " ) as grp";
        }

        /// <summary>
        /// Selects only the attributes passed in, in the order given, with commas between them.
        /// ProcessCriteria splits the criteria: whereCriteria is added to the row source before
        /// grouping, and havingCriteria is tested by the outer SELECT against the columns of grp.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(System.Collections.Generic.IEnumerable<System.Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            ICriteria havingCriteria;
            ICriteria whereCriteria;
            ProcessCriteria(criteria, out whereCriteria, out havingCriteria);

            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT * FROM ";
            queryBuilder += "(SELECT ";

            // first suppresses the separator before the first column only.
            bool first = true;
            foreach (System.Enum attribute in attributes)
            {
                if (!first)
                {
                    queryBuilder += ", ";
                }
                else
                {
                    first = false;
                }

                if (attribute.Equals(AccountAgingReportAttributes.ClientId))
                {
                    queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(AccountAgingReportAttributes.ClientId);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.ClientName))
                {
                    queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(AccountAgingReportAttributes.ClientName);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.ClientNumber))
                {
                    if (SupplierOnly)
                    { 
                        queryBuilder += Column(IndexedDataEntity.Supplier, IndexedSupplierAttributes.Number, true) + " AS " + Column(AccountAgingReportAttributes.ClientNumber);
                    }
                    else
                    {
                        queryBuilder += Column(IndexedDataEntity.Client, IndexedClientAttributes.Number, true) + " AS " + Column(AccountAgingReportAttributes.ClientNumber);
                    }
                }
                else if (attribute.Equals(AccountAgingReportAttributes.Aging_0))
                {
                    // Requesting Aging_0 appends whatever AppendIntervalsSums writes for the
                    // configured intervals.
                    AppendIntervalsSums(queryBuilder);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.AgingTotal))
                {
                    AppendAccountSum(queryBuilder: queryBuilder, start: null, end: null, asAttribute: AccountAgingReportAttributes.AgingTotal);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.ProvBadDebt))
                {
                    AppendProvisionSum(queryBuilder, AccountAgingReportAttributes.ProvBadDebt);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.BalanceCount))
                {
                    AppendCurrentBalanceCount(queryBuilder, AccountAgingReportAttributes.BalanceCount);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.HasOpenCollection))
                {
                    AppendHasOpenCollection(queryBuilder, AccountAgingReportAttributes.HasOpenCollection);
                }
            }

            queryBuilder += " FROM ";
            queryBuilder += BuildVirtualTableQuery();

            if (whereCriteria != null && !whereCriteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += whereCriteria.ToString(this);
            }

            queryBuilder += " GROUP BY ";
            queryBuilder += Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
            if (SupplierOnly)
            { 
                queryBuilder += Column(IndexedDataEntity.Supplier, StandardAttributes.Id, true);
            }
            else
            {
                queryBuilder += Column(IndexedDataEntity.Client, StandardAttributes.Id, true);
            }

            if (sortDescriptor != null)
            {
                if (sortDescriptor.Count == 0)
                {
                    if (SupplierOnly)
                    {
                        queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Supplier, IndexedSupplierAttributes.Number, true);
                    }
                    else
                    {
                        queryBuilder += "ORDER BY " + Column(IndexedDataEntity.Client, IndexedClientAttributes.Number, true);
                    }
                }
                else
                {
                    AppendSortExpression(queryBuilder, null, sortDescriptor);
                }
            }

            // The derived table is closed before the having part, so those conditions see the
            // aggregated aliases as ordinary columns.
            queryBuilder += " ) as grp";

            if (havingCriteria != null && !havingCriteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += havingCriteria.ToString(this);
            }

            // Offset and limit apply to the outer rows, so paging counts only the groups that
            // passed havingCriteria.
            AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
        }

        /// <summary>
        /// Builds the shared row source from the transactions with their current balance. Each
        /// transaction is joined to its matter, to the matter's client actor under alias cl, and to
        /// that actor's client or supplier record. LEFT JOINs keep transactions whose matter, actor
        /// or record is missing, with nulls in those columns. The text ends with WHERE and the
        /// default conditions. Any trailing semicolon is trimmed so callers can place the text
        /// after FROM and go on with AND and GROUP BY.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            AppendTransactionsWithCurrentBalanceSubQuery(queryBuilder);

            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId);

            // The ON clause refers to this table through c_ClientActorAlias, so that constant and
            // the literal alias written here must name the same alias.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS cl ON " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id)
                + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true);

            if (SupplierOnly)
            {
                queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Supplier) + " ON " + Column(IndexedDataEntity.Supplier, IndexedSupplierAttributes.ActorId, true)
                    + " = " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            }
            else
            {
                queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Client) + " ON " + Column(IndexedDataEntity.Client, IndexedClientAttributes.ActorId, true)
                    + " = " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            }

            queryBuilder += " WHERE ";
            AppendDefaultWhere(queryBuilder);

            return queryBuilder.CommandText.TrimEnd(';');
        }


        /// <summary>
        /// Writes one boolean per group. BOOL_OR is true when, for at least one row, an uncompleted
        /// activity exists whose definition code type equals CollectionCodeTypeId. That activity
        /// may sit on any matter of the same client actor with type_system_id 23. The inner query
        /// is correlated through indexed_data.matter.client_actor_id of the outer row, so it
        /// depends on the matter join in BuildVirtualTableQuery.
        /// </summary>
        protected override void AppendHasOpenCollection(QueryBuilder queryBuilder, AccountAgingReportAttributes asAttribute)
        {
            queryBuilder += "BOOL_OR(EXISTS(SELECT 1 FROM ";

            queryBuilder += TableName(IndexedDataEntity.Activity);
            queryBuilder += "LEFT JOIN " + TableName(EventEntity.ActivityDefinition) + " ON " + Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true)
                + " = " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true);
            queryBuilder += "WHERE " ;
            queryBuilder += Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true) + " in (select id from indexed_data.matter idm where idm.client_actor_id = indexed_data.matter.client_actor_id and idm.type_system_id = 23) ";
            queryBuilder += "AND ";
            queryBuilder += Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.CodeType, true) + " = " + queryBuilder.FormatParam(CollectionCodeTypeId);
            queryBuilder += "AND NOT " + Column(IndexedDataEntity.Activity, IndexedActivityAttributes.IsCompleted, true);


            queryBuilder += ")) AS " + Column(asAttribute);
        }
    }
}
