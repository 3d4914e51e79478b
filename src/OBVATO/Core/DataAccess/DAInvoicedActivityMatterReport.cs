/*
 * Builds the SQL fragments for an invoiced-activity report with one row per matter, showing info
 * bureau, matter number, description and client name alongside the amounts. Grouping is on matter
 * id, info bureau id and client name, while the count takes distinct matter ids. The two therefore
 * agree only while each matter has a single info bureau and client.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    internal class DAInvoicedActivityMatterReport : DAInvoicedActivityBaseReport
    {
        public DAInvoicedActivityMatterReport(DbStorage storage, bool isInvoicedOnly) :
            base(storage, isInvoicedOnly)
        {
            // Marks the report as grouped, matching the GROUP BY keys below.
            IsGrouped = true;
        }

        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            // Counts distinct matter ids rather than rows, so a matter with many activities counts
            // once.
            queryBuilder += "SELECT COUNT(DISTINCT " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + ") ";
            queryBuilder += " FROM ";
            queryBuilder += BuildVirtualTableQuery();
            // Criteria are appended with AND after the virtual table text; null or empty criteria
            // leave the count unfiltered.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString(this);
            }
            return queryBuilder;
        }

        public override void AppendSelectQuery(QueryBuilder queryBuilder)
        {
            // The trailing comma leaves room for the matter description that
            // AppendMatterFullDescription writes next.
            queryBuilder += "SELECT "
                + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " AS " + Column(InvoicedActivityReportAttributes.InfoBureauId)
                + ", " + Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true) + " AS " + Column(InvoicedActivityReportAttributes.InfoBureauIdentifiant)
                + ", " + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(InvoicedActivityReportAttributes.MatterId)
                + ", " + Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(InvoicedActivityReportAttributes.MatterNumber) + ", ";
            AppendMatterFullDescription(queryBuilder, InvoicedActivityReportAttributes.MatterDescription);
            // The client name comes from the actor table through the matter-client alias, and the
            // same expression appears in the GROUP BY.
            queryBuilder += ", " + Column(c_MatterClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(InvoicedActivityReportAttributes.ClientName);
            AppendAmounts(queryBuilder);
        }

        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            return Storage.CreateQueryBuilder();
        }

        public override void AppendGroupQuery(QueryBuilder queryBuilder)
        {
            // Groups first on matter id, then on bureau id and on the client name read through the
            // aliased actor expression.
            queryBuilder += "GROUP BY "
                + Column(IndexedDataEntity.Matter, StandardAttributes.Id, true)
                + ", " + Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true)
                + ", " + Column(c_MatterClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name);
        }

        public override void AppendDefaultSortQuery(QueryBuilder queryBuilder)
        {
            // Orders on the MatterNumber output alias, so it depends on the name given in
            // AppendSelectQuery.
            queryBuilder += "ORDER BY " + Column(InvoicedActivityReportAttributes.MatterNumber) + " ASC";
        }
    }
}
