/*
 * Builds SQL for an account aging report with one row per pair of ERC actor and info bureau.
 * BuildVirtualTableQuery joins each transaction with its current balance to its matter, the
 * matter's client actor and ERC actor, the ERC's non-deleted employee record, that record's info
 * bureau, and the client or supplier record chosen by SupplierOnly. That text ends inside a WHERE
 * clause. AppendSubQueryTable and BuildAttributeQuery select from this source, add criteria with
 * AND, group by ERC actor id and info bureau id, and wrap the result as grp. BuildAttributeQuery
 * writes only the requested columns, filters grouped values from outside grp and then applies
 * offset and limit.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    class DAAccountERCReport : DAAccountAgingBaseReport
    {
        public DAAccountERCReport(DbStorage storage) : base(storage){}

        /// <summary>
        /// Writes every ERC column, with no open-collection flag, as the subquery grp. The ERC name
        /// and the info bureau identifiant are selected unaggregated because they belong to the
        /// grouped ERC actor and info bureau rows.
        /// </summary>
        protected override void AppendSubQueryTable(QueryBuilder queryBuilder, ICriteria criteria, SortDescriptor sortDescriptor)
        {
            queryBuilder += "(SELECT ";

            queryBuilder += Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(AccountAgingReportAttributes.ERCId) + ", ";

            queryBuilder += Column(c_ERCActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(AccountAgingReportAttributes.ERCName) + ", ";

            queryBuilder += Column("erdi", BusinessEntity.InfoBureau, StandardAttributes.Id) + " AS " + Column(AccountAgingReportAttributes.InfoBureauId) + ", ";
            queryBuilder += Column("erdi", BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant) + " AS " + Column(AccountAgingReportAttributes.InfoBureauIdentifiant) + ", ";

            // The comma belongs to the interval block, so it is written only when Intervals is
            // set.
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

            queryBuilder += " FROM ";
            queryBuilder += BuildVirtualTableQuery();

            // The virtual table text already ends inside WHERE, so criteria are added with AND.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }

            // A matter without an ERC, or an ERC without a non-deleted employee or info bureau,
            // produces null ids, and GROUP BY puts all rows with the same pair into one group. For
            // example, every transaction whose matter has no ERC lands in a single row with a null
            // ERCId.
            queryBuilder += " GROUP BY ";
            queryBuilder += Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
            queryBuilder += Column("erdi", BusinessEntity.InfoBureau, StandardAttributes.Id);

            // Without explicit sort keys the groups are ordered by ERC name, and a null descriptor
            // leaves them unordered.
            if (sortDescriptor != null) 
            {
                if (sortDescriptor.Count == 0)
                {
                    queryBuilder += "ORDER BY " + Column(c_ERCActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name);
                }
                else
                {
                    AppendSortExpression(queryBuilder, null, sortDescriptor);
                }
            }

            queryBuilder += " ) as grp";
        }

        /// <summary>
        /// Has the same shape as AppendSubQueryTable but writes only the requested attributes, in
        /// their order. ProcessCriteria splits the criteria into whereCriteria, applied to raw rows
        /// before grouping, and havingCriteria, applied by the outer SELECT to grp so it can test
        /// the aggregated aliases.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(System.Collections.Generic.IEnumerable<System.Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            ICriteria havingCriteria;
            ICriteria whereCriteria;
            ProcessCriteria(criteria, out whereCriteria, out havingCriteria);

            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT * FROM ";
            queryBuilder += "(SELECT ";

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

                // Each recognised attribute adds one select item. InfoBureauId and
                // InfoBureauIdentifiant read from the erdi join, so they are null for an ERC
                // without a non-deleted employee record.
                if (attribute.Equals(AccountAgingReportAttributes.ERCId))
                {
                    queryBuilder += Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(AccountAgingReportAttributes.ERCId);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.ERCName))
                {
                    queryBuilder += Column(c_ERCActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(AccountAgingReportAttributes.ERCName);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.InfoBureauId))
                { 
                    queryBuilder += Column("erdi", BusinessEntity.InfoBureau, StandardAttributes.Id) + " AS " + Column(AccountAgingReportAttributes.InfoBureauId);
                }
                else if (attribute.Equals(AccountAgingReportAttributes.InfoBureauIdentifiant))
                { 
                    queryBuilder += Column("erdi", BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant) + " AS " + Column(AccountAgingReportAttributes.InfoBureauIdentifiant);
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
            }

            queryBuilder += " FROM ";
            queryBuilder += BuildVirtualTableQuery();

            if (whereCriteria != null && !whereCriteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += whereCriteria.ToString(this);
            }

            queryBuilder += " GROUP BY ";
            queryBuilder += Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
            queryBuilder += Column("erdi", BusinessEntity.InfoBureau, StandardAttributes.Id);

            if (sortDescriptor != null)
            {
                if (sortDescriptor.Count == 0)
                {
                    queryBuilder += "ORDER BY " + Column(c_ERCActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name);
                }
                else
                {
                    AppendSortExpression(queryBuilder, null, sortDescriptor);
                }
            }

            queryBuilder += " ) as grp";

            // Having conditions come after the derived table is closed, and offset and limit come
            // after them, so paging counts only the groups that pass.
            if (havingCriteria != null && !havingCriteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += havingCriteria.ToString(this);
            }

            AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
        }

        /// <summary>
        /// The client actor (cl) and the ERC actor (erc) are both joined from the same matter row.
        /// Each transaction is therefore credited to its matter's ERC, while the client and
        /// supplier joins still follow the client actor.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            AppendTransactionsWithCurrentBalanceSubQuery(queryBuilder);

            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId);

            // The literal aliases cl and erc must match c_ClientActorAlias and c_ERCActorAlias
            // used in the ON clauses, and erce must likewise match c_ERCEmployeeAlias.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS cl ON " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id)
                + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true);

            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erc ON " + Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id)
                + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true);

            // The employee is joined on the ERC actor id with the deleted check inside ON. A
            // deleted employee therefore leaves erce and erdi null without dropping the
            // transaction.
            queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.Employee) + " AS erce ON " + Column(c_ERCEmployeeAlias, BusinessEntity.Employee, EmployeeAttributes.ActorId)
                + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true);
            queryBuilder += " AND " + Column(c_ERCEmployeeAlias, BusinessEntity.Employee, TrackingAttributes.Deleted)
                + " = " + queryBuilder.FormatParam(false);


            queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.InfoBureau) + " AS erdi ON " + Column("erdi", BusinessEntity.InfoBureau, StandardAttributes.Id)
                + " = " + Column(c_ERCEmployeeAlias, BusinessEntity.Employee, EmployeeAttributes.InfoBureauId);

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


            // Trimming trailing semicolons lets callers place this text after FROM and go on with
            // AND and GROUP BY.
            queryBuilder += " WHERE ";
            AppendDefaultWhere(queryBuilder);

            return queryBuilder.CommandText.TrimEnd(';');
        }
    }
}
