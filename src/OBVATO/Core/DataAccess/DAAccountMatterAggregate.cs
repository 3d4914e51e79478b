/*
 * Builds the derived table matter_grp for an aging aggregate, holding the per-interval sums, the
 * aging total and the summed provision for each matter. Transactions with a current balance are
 * joined to their matter, the matter's own info bureau, its client (cl), ERC (erc) and responsible
 * (erd) actors, and the system string row that labels its pricing mode in Language. Default
 * conditions come first in WHERE and caller criteria follow with AND.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataAccess
{
    internal class DAAccountMatterAggregate : DAAccountAgingBaseAggregate
    {
        #region Constructors

        public DAAccountMatterAggregate(DbStorage storage)
            : base(storage)
        { }

        #endregion

        /// <summary>
        /// Language is sent as a query parameter to pick the pricing-mode label, so it must be set
        /// before AppendFromTable runs.
        /// </summary>
        public string Language { get; set; }

        protected override void AppendFromTable(QueryBuilder queryBuilder, ICriteria criteria)
        {
            queryBuilder += "(SELECT ";
            AppendIntervalsSums(queryBuilder);
            if (Intervals != null && Intervals.Count > 0)
                queryBuilder += ", ";
            AppendAccountSum(queryBuilder, null, null, AccountAgingAggregateAttributes.AgingTotal);
            // COALESCE turns null provisions into 0, so a matter without any provision sums to 0
            // rather than NULL.
            queryBuilder += ", SUM(COALESCE(" + Column("tr", IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Provision) + ",0)) AS " + Column(AccountAgingAggregateAttributes.ProvBadDebt);
            queryBuilder += "FROM ";
            AppendTransactionsWithCurrentBalanceSubQuery(queryBuilder);

            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter) + " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + Column("tr", IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId);
            // Here the bureau comes straight from the matter's InfoBureauId, not from an employee
            // record.
            queryBuilder += "LEFT JOIN   " + TableName(BusinessEntity.InfoBureau) + " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS cl ON " + Column("cl", IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erc ON " + Column("erc", IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true);
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erd ON " + Column("erd", IndexedDataEntity.Actor, StandardAttributes.Id) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true);
            // A system string matches only if its type is matter_pricing_mode, its SystemId equals
            // the matter's pricing mode and its language is Language; with no match the label
            // columns stay null.
            queryBuilder += "LEFT JOIN " + TableName(ListEntity.SystemString) + " ON " + Column(ListEntity.SystemString, SystemStringAttributes.Type, true) + " = " + queryBuilder.FormatParam("matter_pricing_mode", false)
                          + " AND " + Column(ListEntity.SystemString, SystemStringAttributes.SystemId, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true)
                          + " AND " + Column(ListEntity.SystemString, SystemStringAttributes.Language, true) + " = " + queryBuilder.FormatParam(Language, false);

            queryBuilder += " WHERE ";
            AppendDefaultWhere(queryBuilder);

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += "AND ";
                queryBuilder += criteria.ToString(this);
            }

            // Bureau, client and system string ids are grouping keys beside the matter id, which
            // yields one row per matter as long as each matter matches at most one label row.
            queryBuilder += " GROUP BY ";
            queryBuilder += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ", ";
            queryBuilder += Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + ", ";
            queryBuilder += Column("cl", IndexedDataEntity.Actor, StandardAttributes.Id) + ", ";
            queryBuilder += Column(ListEntity.SystemString, StandardAttributes.Id, true);
            queryBuilder += " ) as matter_grp";
        }
    }
}
