/*
 * Builds the shared SQL pieces for the aging reports: a filter that keeps activities still
 * outstanding as of a cutoff day, and SUM expressions that split their amounts into fee, outlay,
 * overall and per-age-bracket totals. Subclasses write the SELECT list, the FROM with its joins
 * and the WHERE keyword. They call AppendDefaultWhere right after WHERE and the Append*Sum helpers
 * inside the select list. LimitDate, Intervals, CanceledActivityStateId and RestrictionCriteria
 * are read while the text is built, so they must be set first. The cutoff is exclusive: QueryDate
 * is the day after LimitDate, or after today when none is given.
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
    internal abstract class DATECAgingBaseReport : DataAccessCollector {
        public const String c_Prefix = "tecc";

        /// <summary>
        /// Table aliases used with Column(alias, ...); any join that writes one of these aliases as
        /// literal text must spell it exactly the same.
        /// </summary>
        public const String c_ClientActorAlias = "client_actor";
        public const String c_ERCActorAlias = "erc_actor";
        public const String c_ERDActorAlias = "erd_actor";

        public const String c_ERCEmployeeAlias = "erce";
        public const String c_ERDEmployeeAlias = "erde";

        public const String c_ERCInfobureauAlias = "erci";
        public const String c_ERDInfobureauAlias = "erdi";

        public DATECAgingBaseReport( DbStorage storage )
            : base( storage, c_Prefix, typeof( TECAgingReportAttributes ) ) {
            // Column mappings for the report attributes are built from the same prefix and enum
            // type passed to the base constructor.
            ConstructMappings( c_Prefix, typeof( TECAgingReportAttributes ) );
            // Supplies the output attribute for each interval; AppendIntervalsSums pairs the two
            // lists by position.
            IntervalEnumList = BTTEC.GetIntervalEnumList();
        }

        /// <summary>
        /// Activities in this state are excluded; if it is never set it stays 0, so activities in
        /// state 0 are excluded.
        /// </summary>
        public int CanceledActivityStateId { get; set; }

        /// <summary>
        /// Last day included in the report, inclusive; null means today.
        /// </summary>
        public DateTime? LimitDate { get; set; }

        /// <summary>
        /// Each tuple is (Item1, Item2), an age range in days counted back from the cutoff day; an
        /// Item2 of 0 leaves the range open toward the past. Null or empty means no interval
        /// columns.
        /// </summary>
        public List<Tuple<Int32, Int32>> Intervals { get; set; } = null;

        public List<TECAgingReportAttributes> IntervalEnumList { get; private set; }
        public ICriteria RestrictionCriteria { get; set; }

        protected DateTime QueryDate {
            get {
                // Exclusive upper bound: with LimitDate on day D this is D+1, so an activity dated
                // at any time during D still passes the '<' tests.
                return LimitDate.GetValueOrDefault( DateTime.Today ).AddDays( 1 );
            }
        }

        /// <summary>
        /// Must come right after WHERE in a FROM that joins Activity, ActivityDefinition, Matter
        /// and SubLedgerTransaction, because all four are referenced. An activity passes when it is
        /// dated before QueryDate and has no invoice, or an invoice transaction dated on or after
        /// QueryDate, so work invoiced after the cutoff still counts as outstanding. It must also
        /// be facturable and not canceled. Outlays count only on matters whose pricing mode is in
        /// PricingMode_IncludingOutlay, other work only where it is in PricingMode_IncludingFee,
        /// and the matter must not have ended before QueryDate.
        /// </summary>
        protected void AppendDefaultWhere( QueryBuilder queryBuilder ) {
            DateTime queryDate = QueryDate;

            queryBuilder += $"({Column( IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate, true )} < {queryBuilder.FormatParam( queryDate )} AND ";
            queryBuilder += $"({Column( IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, true )} IS NULL OR ";
            queryBuilder += $"{Column( IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, true )} >= {queryBuilder.FormatParam( queryDate )}) AND ";
            queryBuilder += $"{Column( EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable, true )} = true AND ";
            queryBuilder += $"{Column( IndexedDataEntity.Activity, IndexedActivityAttributes.State, true )} <> {queryBuilder.FormatParam( CanceledActivityStateId )} AND ";
            queryBuilder += $"(( {Column( EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true )} = { queryBuilder.FormatParam( true )} AND ";
            queryBuilder += $"{Column( IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true )} in {queryBuilder.FormatParam( BTFinancial.PricingMode_IncludingOutlay, true )}) OR ";
            queryBuilder += $" ( {Column( EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true )} = {queryBuilder.FormatParam( false )} AND ";
            queryBuilder += $"{Column( IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true )} in {queryBuilder.FormatParam( BTFinancial.PricingMode_IncludingFee, true )})) AND ";
            queryBuilder += $"({Column( IndexedDataEntity.Matter, IndexedMatterAttributes.End, true )} IS NULL OR ";
            queryBuilder += $"{Column( IndexedDataEntity.Matter, IndexedMatterAttributes.End, true )} >= {queryBuilder.FormatParam( queryDate )}) AND ";
            // Matters with any of these three type system ids are left out.
            queryBuilder += $"{Column( IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, true )} <> {queryBuilder.FormatParam( 14 )} AND ";
            queryBuilder += $"{Column( IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, true )} <> {queryBuilder.FormatParam( 23 )} AND ";
            // The closing parenthesis ends the group opened on the first line, so the restriction
            // below is ANDed with the whole filter.
            queryBuilder += $"{Column( IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, true )} <> {queryBuilder.FormatParam( 18 )})";

            // RestrictionCriteria is rendered against this collector's mappings; a null or empty
            // one adds nothing.
            if ( RestrictionCriteria != null && !RestrictionCriteria.IsEmpty ) {
                queryBuilder += $" AND {RestrictionCriteria.ToString( this )}";
            }
        }


        /// <summary>
        /// Writes one SUM column per interval, separated by commas but with no leading or trailing
        /// comma, so callers add the separators around it.
        /// </summary>
        protected void AppendIntervalsSums( QueryBuilder queryBuilder ) {
            // Steps back to LimitDate (or today), because intervals count days back from the last
            // included day, not from the exclusive QueryDate.
            DateTime queryDate = QueryDate.AddDays( -1 );
            if ( Intervals != null ) {
                bool first = true;
                // Intervals beyond the length of IntervalEnumList, or list entries beyond the
                // intervals, are ignored.
                for ( int i = 0, length=Math.Min(Intervals.Count,IntervalEnumList.Count); i < length; i++ ) {
                    Tuple<Int32, Int32> interval = Intervals[ i ];

                    if ( !first ) {
                        queryBuilder += ", ";
                    } else {
                        first = false;
                    }
                    // Example with cutoff day D: (0,30) gives start D-30 and end D; (31,60) gives
                    // start D-60 and end D-31; (61,0) gives no start and end D-61, meaning
                    // everything older than 60 days.
                    AppendTecSum( queryBuilder, start: interval.Item2 == 0 ? (DateTime?) null : queryDate.AddDays( -1 * interval.Item2 ), end: interval.Item1 == 0 ? (DateTime?) queryDate : queryDate.AddDays( -1 * interval.Item1 ), asAttribute: IntervalEnumList[ i ] );
                }
            }
        }


        /// <summary>
        /// With neither bound every row is summed; otherwise rows outside the range add 0. end is
        /// inclusive through '&lt; end+1' and start is inclusive through '&gt;='.
        /// </summary>
        protected virtual void AppendTecSum( QueryBuilder queryBuilder, DateTime? start, DateTime? end, TECAgingReportAttributes asAttribute ) {
            queryBuilder += $"SUM( ";
            if ( start.HasValue || end.HasValue ) {
                queryBuilder += "CASE WHEN ";
                if ( end.HasValue ) {
                    queryBuilder += $"{Column( IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate, true )} < {queryBuilder.FormatParam( end.Value.AddDays( 1 ) )}";
                }
                if ( start.HasValue && end.HasValue ) {
                    queryBuilder += $" AND ";
                }
                if ( start.HasValue ) {
                    queryBuilder += $"{Column( IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate, true )} >= {queryBuilder.FormatParam( start.Value )}";
                }
                queryBuilder += " THEN ( ";
            }
            // Outlay activities contribute their Debours amount and all others their Honoraires
            // amount.
            queryBuilder += $"CASE WHEN {Column( EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true )} = {queryBuilder.FormatParam( true )} THEN ";
            queryBuilder += $"{Column( IndexedDataEntity.Activity, IndexedActivityAttributes.Debours, true )} ELSE {Column( IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires, true )} END";
            if ( start.HasValue || end.HasValue ) {
                queryBuilder += ") ELSE 0 END";
            }
            queryBuilder += $") AS {Column( asAttribute )}";
        }

        /// <summary>
        /// Sums Honoraires of non-outlay activities only; outlay rows add 0.
        /// </summary>
        protected virtual void AppendFeeSum( QueryBuilder queryBuilder, TECAgingReportAttributes asAttribute ) {
            queryBuilder += $"SUM( ";
            queryBuilder += $"CASE WHEN {Column( EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true )} = {queryBuilder.FormatParam( false )} THEN ";
            queryBuilder += $"{Column( IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires, true )} ELSE 0 END";
            queryBuilder += $") AS {Column( asAttribute )}";
        }
        /// <summary>
        /// Counterpart of AppendFeeSum: sums Debours of outlay activities only.
        /// </summary>
        protected virtual void AppendOutlaySum( QueryBuilder queryBuilder, TECAgingReportAttributes asAttribute ) {
            queryBuilder += $"SUM( ";
            queryBuilder += $"CASE WHEN {Column( EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true )} = {queryBuilder.FormatParam( true )} THEN ";
            queryBuilder += $"{Column( IndexedDataEntity.Activity, IndexedActivityAttributes.Debours, true )} ELSE 0 " +
                $" END";
            queryBuilder += $") AS {Column( asAttribute )}";
        }
    }
}
