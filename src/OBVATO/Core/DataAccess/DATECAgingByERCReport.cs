/*
 * Produces the aging report grouped by each matter's ERC actor and that actor's info bureau.
 * BuildVirtualTableQuery writes the joined activity set and the shared filter, leaving the WHERE
 * clause open. The load, count and attribute queries put it after FROM and extend it with the
 * caller's criteria using AND. The load and attribute queries group by ERC actor id and info
 * bureau id, sort by ERC name unless a sort is given, and apply offset and limit. Interval columns
 * appear only when Intervals has been set beforehand.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Collection;

namespace OBVATO.Core.DataAccess {
    internal class DATECAgingByERCReport : DATECAgingBaseReport {
        public DATECAgingByERCReport( DbStorage storage )
            : base( storage ) {
        }

        /// <summary>
        /// Column order: ERC id, ERC name, info bureau id and identifier, then one column per
        /// interval when Intervals has entries, then the overall aging, outlay and fee totals.
        /// </summary>
        public override QueryBuilder BuildLoadQuery( ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0 ) {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += $"SELECT ";
            queryBuilder += $"{Column( c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id )} AS {Column( TECAgingReportAttributes.ERCId )}, ";
            queryBuilder += $"{Column( c_ERCActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name )} AS {Column( TECAgingReportAttributes.ERCName )}, ";
            queryBuilder += $"{Column( c_ERCInfobureauAlias, BusinessEntity.InfoBureau, StandardAttributes.Id )} AS {Column( TECAgingReportAttributes.InfoBureauId )}, ";
            queryBuilder += $"{Column( c_ERCInfobureauAlias, BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant )} AS {Column( TECAgingReportAttributes.InfoBureauIdentifiant )}, ";
            // The comma is added only when interval columns were written, since
            // AppendIntervalsSums writes no trailing separator.
            if ( Intervals != null && Intervals.Any() ) {
                AppendIntervalsSums( queryBuilder );
                queryBuilder += ", ";
            }
            AppendTecSum( queryBuilder, start: null, end: null, asAttribute: TECAgingReportAttributes.AgingTotal );
            queryBuilder += ", ";
            AppendOutlaySum( queryBuilder, TECAgingReportAttributes.OutlayTotal );
            queryBuilder += ", ";
            AppendFeeSum( queryBuilder, TECAgingReportAttributes.FeeTotal );
            queryBuilder += " FROM ";
            queryBuilder += BuildVirtualTableQuery();
            // Criteria are joined with AND because the virtual table text already ends inside a
            // WHERE clause.
            if ( criteria != null && !criteria.IsEmpty ) {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString( this );
            }
            // One row per pair of ERC actor and info bureau; activities whose matter has no ERC
            // fall into a group with null ids.
            queryBuilder += $" GROUP BY ";
            queryBuilder += $"{Column( c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id )}, ";
            queryBuilder += $"{Column( c_ERCInfobureauAlias, BusinessEntity.InfoBureau, StandardAttributes.Id )}";
            // An empty sort descriptor falls back to ordering by ERC name.
            if ( sortDescriptor.Count == 0 ) {
                queryBuilder += $"ORDER BY {Column( c_ERCActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name )}";
            } else {
                AppendSortExpression( queryBuilder, null, sortDescriptor );
            }

            AppendOffsetLimit( queryBuilder, offset, limit );
            return queryBuilder;
        }

        public override QueryBuilder BuildCountQuery( ICriteria criteria ) {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            // Counts distinct ERC actors. COALESCE maps a missing ERC, which is null after the
            // left join, to 0, so those rows count as one group instead of being skipped by COUNT.
            queryBuilder += $"SELECT COUNT(DISTINCT COALESCE({Column( c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id )}, 0)) ";
            queryBuilder += " FROM ";

            queryBuilder += BuildVirtualTableQuery();
            if ( criteria != null && !criteria.IsEmpty ) {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString( this );
            }

            return queryBuilder;
        }

        /// <summary>
        /// Writes only the requested attributes, in the order given, with the same FROM, grouping,
        /// sorting and paging as BuildLoadQuery.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery( IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0 ) {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            bool first = true;
            foreach ( Enum attribute in attributes ) {
                if ( !first ) {
                    queryBuilder += ", ";
                } else {
                    first = false;
                }
                if ( attribute.Equals( TECAgingReportAttributes.ERCId ) ) {
                    queryBuilder += $"{Column( c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id )} AS {Column( TECAgingReportAttributes.ERCId )}";
                } else if ( attribute.Equals( TECAgingReportAttributes.ERCName ) ) {
                    queryBuilder += $"{Column( c_ERCActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name )} AS {Column( TECAgingReportAttributes.ERCName )}";
                } else if ( attribute.Equals( TECAgingReportAttributes.InfoBureauId ) ) {
                    queryBuilder += $"{Column( c_ERCInfobureauAlias, BusinessEntity.InfoBureau, StandardAttributes.Id )} AS {Column( TECAgingReportAttributes.InfoBureauId )}";
                } else if ( attribute.Equals( TECAgingReportAttributes.InfoBureauIdentifiant ) ) {
                    queryBuilder += $"{Column( c_ERCInfobureauAlias, BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant )} AS {Column( TECAgingReportAttributes.InfoBureauIdentifiant )}";
                } else if ( attribute.Equals( TECAgingReportAttributes.Aging_0 ) ) {
                    // Aging_0 stands for the whole interval set: it expands to one column per
                    // interval, each named from IntervalEnumList.
                    AppendIntervalsSums( queryBuilder );
                } else if ( attribute.Equals( TECAgingReportAttributes.AgingTotal ) ) {
                    AppendTecSum( queryBuilder, start: null, end: null, asAttribute: TECAgingReportAttributes.AgingTotal );
                } else if ( attribute.Equals( TECAgingReportAttributes.OutlayTotal ) ) {
                    AppendOutlaySum( queryBuilder, TECAgingReportAttributes.OutlayTotal );
                } else  if ( attribute.Equals( TECAgingReportAttributes.FeeTotal ) ) {
                    AppendFeeSum( queryBuilder, TECAgingReportAttributes.FeeTotal );
                }
            }

            queryBuilder += " FROM ";
            queryBuilder += BuildVirtualTableQuery();
            if ( criteria != null && !criteria.IsEmpty ) {
                queryBuilder += " AND ";
                queryBuilder += criteria.ToString( this );
            }
            queryBuilder += $" GROUP BY ";
            queryBuilder += $"{Column( c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id )}, ";
            queryBuilder += $"{Column( c_ERCInfobureauAlias, BusinessEntity.InfoBureau, StandardAttributes.Id )}";
            if ( sortDescriptor.Count == 0 ) {
                queryBuilder += $"ORDER BY {Column( c_ERCActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name )}";
            } else {
                AppendSortExpression( queryBuilder, null, sortDescriptor );
            }

            AppendOffsetLimit( queryBuilder, offset, limit );
            return queryBuilder;
        }


        /// <summary>
        /// Returns the FROM body as plain text: activities with their definition and matter, the
        /// matter's ERC actor, the non-deleted employee record for that actor, its info bureau and
        /// the invoice transaction, then WHERE and the shared filter.
        /// </summary>
        public override String BuildVirtualTableQuery() {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += TableName( IndexedDataEntity.Activity );
            queryBuilder += $"LEFT JOIN {TableName( EventEntity.ActivityDefinition )} ON {Column( EventEntity.ActivityDefinition, StandardAttributes.Id, true )} = {Column( IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true )}";
            queryBuilder += $"LEFT JOIN {TableName( IndexedDataEntity.Matter )} ON {Column( IndexedDataEntity.Matter, StandardAttributes.Id, true )} = {Column( IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true )}";

            // The literal aliases erc_actor, erce and erci here must equal the constants used in
            // the Column calls.
            queryBuilder += $"LEFT JOIN {TableName( IndexedDataEntity.Actor )} AS erc_actor ON {Column( c_ERCActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id )} = {Column( IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true )}";
            queryBuilder += $"LEFT JOIN {TableName( BusinessEntity.Employee )} AS erce ON {Column( c_ERCEmployeeAlias, BusinessEntity.Employee, EmployeeAttributes.ActorId )} = {Column( IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true )}";
            // The Deleted test sits in the ON clause, so a deleted employee only blanks the
            // employee and info bureau columns instead of dropping the activity row.
            queryBuilder += $" AND {Column( c_ERCEmployeeAlias, BusinessEntity.Employee, TrackingAttributes.Deleted )} = {queryBuilder.FormatParam( false )}";
            queryBuilder += $"LEFT JOIN {TableName( BusinessEntity.InfoBureau )} AS erci ON {Column( c_ERCInfobureauAlias, BusinessEntity.InfoBureau, StandardAttributes.Id )} = {Column( c_ERCEmployeeAlias, BusinessEntity.Employee, EmployeeAttributes.InfoBureauId )}";
            queryBuilder += $"LEFT JOIN {TableName( IndexedDataEntity.SubLedgerTransaction )} ON {Column( IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true )} = {Column( IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, true )}";
            queryBuilder += $" WHERE ";
            AppendDefaultWhere( queryBuilder );

            // A trailing ';' is stripped so that more conditions and clauses can follow the
            // embedded text.
            return queryBuilder.CommandText.TrimEnd( ';' );
        }
    }
}
