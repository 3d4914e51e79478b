/*
 * Builds the SQL for an aging report with one row per responsible actor (erd) and info bureau
 * (erdi). BuildVirtualTableQuery produces the shared row source: transactions with a current
 * balance joined to the matter, the client or supplier actor, the responsible actor, its
 * non-deleted employee row and that employee's bureau. That source ends in WHERE plus the default
 * conditions and has no trailing semicolon. AppendSubQueryTable and BuildAttributeQuery both place
 * this text after FROM, extend its WHERE with AND, and group by actor and bureau ids.
 * BuildAttributeQuery also splits its criteria so that some filter rows before grouping and the
 * rest filter the grouped results, then sorts and pages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataAccess
{
    internal class DAAccountERDReport : DAAccountAgingBaseReport
    {
        #region Constructors

        public DAAccountERDReport(DbStorage storage)
            : base(storage)
        { }

        #endregion

        /// <summary>
        /// Writes the grouped derived table grp with the full fixed column set: actor id and name,
        /// bureau id and identifiant, interval sums, aging total, provision sum and balance count.
        /// </summary>
        protected override void AppendSubQueryTable(QueryBuilder queryBuilder, ICriteria criteria, SortDescriptor sortDescriptor)
        {
            queryBuilder += "(SELECT " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(AccountAgingReportAttributes.ERDId) +
                ", " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(AccountAgingReportAttributes.ERDName) +
                ", " + Column("erdi", BusinessEntity.InfoBureau, StandardAttributes.Id) + " AS " + Column(AccountAgingReportAttributes.InfoBureauId) +
                ", " + Column("erdi", BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant) + " AS " + Column(AccountAgingReportAttributes.InfoBureauIdentifiant) + ", ";

            // Interval sums and their trailing comma are written whenever Intervals is not null.
            if (Intervals != null)
            {
                AppendIntervalsSums(queryBuilder);
                queryBuilder += ", ";
            }

            AppendAccountSum(queryBuilder, null, null, AccountAgingReportAttributes.AgingTotal);
            queryBuilder += ", ";

            AppendProvisionSum(queryBuilder, AccountAgingReportAttributes.ProvBadDebt);
            queryBuilder += ", ";

            AppendCurrentBalanceCount(queryBuilder, AccountAgingReportAttributes.BalanceCount);

            queryBuilder += " FROM ";
            queryBuilder += BuildVirtualTableQuery();

            //This where modification must go after the virtual table definition
            if (criteria != null && !criteria.IsEmpty)
            {
                // A leading AND is needed because the virtual table text already ends with WHERE
                // and the default conditions.
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }

            queryBuilder += " GROUP BY ";
            queryBuilder += Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
            queryBuilder += Column("erdi", BusinessEntity.InfoBureau, StandardAttributes.Id);

            // A null sortDescriptor leaves the rows unordered, an empty one orders by the
            // responsible actor's name, and otherwise AppendSortExpression writes the requested
            // order.
            if (sortDescriptor != null)
            {
                if (sortDescriptor.Count == 0)
                {
                    queryBuilder += "ORDER BY " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name);
                }
                else
                {
                    AppendSortExpression(queryBuilder, null, sortDescriptor);
                }
            }
            queryBuilder += " ) as grp";
        }

        /// <summary>
        /// Builds a complete query that returns only the requested attributes, grouped per actor
        /// and bureau and wrapped as grp, so that summary criteria, sorting and paging apply to the
        /// grouped rows.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            ICriteria rawCriteria;
            ICriteria summaryCriteria;
            // rawCriteria is applied to the transaction rows inside the grouped subquery, and
            // summaryCriteria to the grouped rows in the outer WHERE.
            ProcessCriteria(criteria, out rawCriteria, out summaryCriteria);

            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT * FROM ";

            queryBuilder += "(SELECT ";

            // first suppresses the comma before the leading item; for [ERDName, AgingTotal] the
            // list becomes the name expression, a comma, then the total sum.
            bool first = true;
            foreach (Enum attribute in attributes)
            {
                if (!first)
                    queryBuilder += ", ";
                else
                    first = false;

                // Each requested attribute is matched to its select expression; requesting Aging_0
                // writes the interval sums through AppendIntervalsSums.
                if (attribute.Equals(AccountAgingReportAttributes.ERDId))
                    queryBuilder += Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(AccountAgingReportAttributes.ERDId);
                else if (attribute.Equals(AccountAgingReportAttributes.ERDName))
                    queryBuilder += Column(c_ERDActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(AccountAgingReportAttributes.ERDName);
                else if (attribute.Equals(AccountAgingReportAttributes.InfoBureauId))
                    queryBuilder += Column("erdi", BusinessEntity.InfoBureau, StandardAttributes.Id) + " AS " + Column(AccountAgingReportAttributes.InfoBureauId);
                else if (attribute.Equals(AccountAgingReportAttributes.InfoBureauIdentifiant))
                    queryBuilder += Column("erdi", BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant) + " AS " + Column(AccountAgingReportAttributes.InfoBureauIdentifiant);
                else if (attribute.Equals(AccountAgingReportAttributes.Aging_0))
                    AppendIntervalsSums(queryBuilder);
                else if (attribute.Equals(AccountAgingReportAttributes.AgingTotal))
                    AppendAccountSum(queryBuilder, null, null, AccountAgingReportAttributes.AgingTotal);
                else if (attribute.Equals(AccountAgingReportAttributes.ProvBadDebt))
                    AppendProvisionSum(queryBuilder, AccountAgingReportAttributes.ProvBadDebt);
                else if (attribute.Equals(AccountAgingReportAttributes.BalanceCount))
                    AppendCurrentBalanceCount(queryBuilder, AccountAgingReportAttributes.BalanceCount);
            }

            queryBuilder += " FROM ";
            queryBuilder += BuildVirtualTableQuery();

            //This where modification must go after the virtual table definition
            if (rawCriteria != null && !rawCriteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += rawCriteria.ToString(this);
            }

            // These are the same keys as in AppendSubQueryTable, so both produce one row per
            // responsible actor and bureau pair; transactions with no responsible actor or bureau
            // fall into a group keyed by nulls.
            queryBuilder += " GROUP BY ";
            queryBuilder += Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
            queryBuilder += Column("erdi", BusinessEntity.InfoBureau, StandardAttributes.Id);

            queryBuilder += " ) as grp";

            //Applying summary criteria
            if (summaryCriteria != null && !summaryCriteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += summaryCriteria.ToString(this);
            }

            if (sortDescriptor != null)
            {
                if (sortDescriptor.Count == 0)
                {
                    // Outside grp only the aliased output columns exist, so the default sort uses
                    // the ERDName alias rather than the erd table column.
                    queryBuilder += " ORDER BY " + Column(AccountAgingReportAttributes.ERDName);
                }
                else
                {
                    queryBuilder += " ";
                    AppendSortExpression(queryBuilder, null, sortDescriptor);
                }
            }

            // Paging is added after ordering so offset and limit apply to the sorted grouped rows.
            AppendOffsetLimit(queryBuilder, offset, limit, false);
            return queryBuilder;
        }

        /// <summary>
        /// Returns the joined and filtered transaction source as text for embedding after FROM;
        /// callers may append further conditions with AND.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            AppendTransactionsWithCurrentBalanceSubQuery(queryBuilder);

            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId);
            // cl is the matter's client actor; the Client or Supplier join below hangs off it.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS cl ON " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true);
			queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erd ON " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true);
			queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.Employee) + " AS erde ON " + Column(c_ERDEmployeeAlias, BusinessEntity.Employee, EmployeeAttributes.ActorId) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true);
			// Testing Deleted in the ON clause drops deleted employee rows without dropping the
			// transaction, leaving erde and erdi null.
			queryBuilder += " AND " + Column(c_ERDEmployeeAlias, BusinessEntity.Employee, TrackingAttributes.Deleted) + " = " + queryBuilder.FormatParam(false, false);
            queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.InfoBureau) + " AS erdi ON " + Column("erdi", BusinessEntity.InfoBureau, StandardAttributes.Id) + " = " + Column(c_ERDEmployeeAlias, BusinessEntity.Employee, EmployeeAttributes.InfoBureauId);

            // SupplierOnly chooses whether the cl actor is joined to its Supplier record or its
            // Client record; only one of the two tables is joined.
            if (SupplierOnly)
                queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Supplier) + " ON " + Column(IndexedDataEntity.Supplier, IndexedSupplierAttributes.ActorId, true) + " = " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            else
                queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Client) + " ON " + Column(IndexedDataEntity.Client, IndexedClientAttributes.ActorId, true) + " = " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);

            queryBuilder += " WHERE ";
            AppendDefaultWhere(queryBuilder);

            //Ignoring the last semicolon because the query is going to be part of another query
            return queryBuilder.CommandText.TrimEnd(';');
        }

    }
}
