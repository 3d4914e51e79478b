/*
 * Builds the SQL text of a virtual table for the RP account report, one row per transaction from
 * the current-balance subquery. The method builds the text in order: the subquery first, then
 * matter and info-bureau joins, then the governance joins. After those come the pricing-mode label
 * and either the supplier or the client table, and last the inherited default WHERE. Every join is
 * a LEFT JOIN, so a transaction row stays in the result when a related record is missing, and that
 * record's columns come back null. The returned text depends on the instance's SupplierOnly and
 * Language values when the method is called.
 */
using System;

using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataAccess
{
    internal class DAAccountRPReport : DAAccountMatterReport
    {
        public DAAccountRPReport(DbStorage storage)
            : base(storage)
        { }

        /// <summary>
        /// Works on one fresh query builder from the storage. The appended fragments only form
        /// valid SQL in the order shown, because each ON clause refers to tables or aliases joined
        /// before it.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();

            // The subquery providing the transations & the current balance
            this.AppendTransactionsWithCurrentBalanceSubQuery(queryBuilder);

            // Matter is joined through the matter id column that the current-balance subquery
            // exposes under its own alias. The info-bureau and governance joins below all key off
            // this matter row.
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Matter);
            queryBuilder += " ON " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true);
            queryBuilder += " = " + Column(c_TransactionsWithCurrentBalance, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId);

            // The info bureau is reached through the matter's InfoBureauId, so a transaction
            // without a matter also gets no info bureau.
            queryBuilder += "LEFT JOIN   " + TableName(BusinessEntity.InfoBureau);
            queryBuilder += " ON " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true);
            queryBuilder += " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);

            // A) Governance's joins
            // Client
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS cl";
            // The actor table is joined three times under separate aliases, one each for the
            // client, ERC and ERD roles of the matter, so each role's columns stay distinct.
            queryBuilder += " ON " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            queryBuilder += " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true);

            // ERC
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erc";
            queryBuilder += " ON " + Column(c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            queryBuilder += " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true);

            // ERD
            queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS erd";
            queryBuilder += " ON " + Column(c_ERDActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            queryBuilder += " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true);

            // ERC responsible employee
            queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.Employee) + " AS erce";
            // The not-deleted test sits in the ON clause rather than in WHERE. A deleted or
            // missing employee then only nulls these columns and does not drop the transaction
            // row. The same pattern repeats for the ERD employee below.
            queryBuilder += " ON " + Column(c_ERCEmployeeAlias, BusinessEntity.Employee, EmployeeAttributes.ActorId);
            queryBuilder += " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true);
            queryBuilder += " AND " + Column(c_ERCEmployeeAlias, BusinessEntity.Employee, TrackingAttributes.Deleted) + " = " + queryBuilder.FormatParam(false, false);

            // ERD responsible employee
            queryBuilder += "LEFT JOIN " + TableName(BusinessEntity.Employee) + " AS erde";
            queryBuilder += " ON " + Column(c_ERDEmployeeAlias, BusinessEntity.Employee, EmployeeAttributes.ActorId);
            queryBuilder += " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true);
            queryBuilder += " AND " + Column(c_ERDEmployeeAlias, BusinessEntity.Employee, TrackingAttributes.Deleted) + " = " + queryBuilder.FormatParam(false, false);

            // Pricing mode
            queryBuilder += "LEFT JOIN " + TableName(ListEntity.SystemString);
            // Looks up the display text for the matter's pricing mode. It uses the
            // "matter_pricing_mode" type, the matter's PricingMode as system id and the report's
            // Language. With no translation in that language, the label is null.
            queryBuilder += " ON " + Column(ListEntity.SystemString, SystemStringAttributes.Type, true) + " = " + queryBuilder.FormatParam("matter_pricing_mode", false);
            queryBuilder += " AND " + Column(ListEntity.SystemString, SystemStringAttributes.SystemId, true) + " = " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true);
            queryBuilder += " AND " + Column(ListEntity.SystemString, SystemStringAttributes.Language, true) + " = " + queryBuilder.FormatParam(this.Language, false);

            // Client and supplier
            if (this.SupplierOnly)
            {
                // Supplier only
                queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Supplier);
                // Whichever branch runs, the join is keyed on the client-role actor's id. Only one
                // of the supplier or client tables appears in a given query.
                queryBuilder += " ON " + Column(IndexedDataEntity.Supplier, IndexedSupplierAttributes.ActorId, true);
                queryBuilder += " = " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            }
            else
            {
                queryBuilder += "LEFT JOIN " + TableName(IndexedDataEntity.Client);
                queryBuilder += " ON " + Column(IndexedDataEntity.Client, IndexedClientAttributes.ActorId, true);
                queryBuilder += " = " + Column(c_ClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id);
            }

            queryBuilder += " WHERE ";
            // The default filter is appended directly after the WHERE keyword, so it must supply
            // at least one condition.
            this.AppendDefaultWhere(queryBuilder);

            // Trailing semicolons are removed because a terminator inside the text would end the
            // statement if the text is placed inside a larger query.
            return queryBuilder.CommandText.TrimEnd(';');
        }
    }
}
