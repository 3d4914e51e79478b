/*
 * Builds the accounts-receivable aging report as an RpARMatterAging object, with one aging row per
 * matter and a list of interval labels. FetchData makes the interval captions from
 * BTAccountAging.GetIntervals and narrows PresetCriteria to the chosen matters. It then pages
 * through the detail aging query. For each page it loads the matching matters with their
 * intervenors and actors, and turns every aging item into a row through the overridable
 * GetMatterAging. The rest of the members give the builder framework the report's ids, parameters
 * and data name.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.BusinessTools.Reporting;
using OBVATO.Core.BusinessTools.Reporting.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using System;
using System.Threading;
using OBVATO.Core.Types;
using Newtonsoft.Json;
using OBVATO.Reporting.BusinessTools;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Aging report builder that uses date-range and matter-choice parameters and exposes
    /// PresetCriteria as an extra filter set from outside.
    /// </summary>
    public class ARAgingReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// The base receives the context returned by PermissionManager's GetUnrestrictedContext
        /// rather than the caller's context, so every query in this report runs with that context.
        /// </summary>
        public ARAgingReport(OBVATO.Core.DataObjects.Context context)
            : base( Singleton<PermissionManager>.Instance.GetUnrestrictedContext( context))
        {
            this.Title = JCReportingStrings.ARAgingReportModalTitle;
        }

        public override int GetReportSystemId()
        {
            return 210;
        }

        /// <summary>
        /// Adds the date range and matter choice flags to whatever parameters the base already
        /// allows.
        /// </summary>
        public override ReportBuilderParams GetAvailableParams()
        {
            var ret = base.GetAvailableParams();
            ret |= ReportBuilderParams.DateRange;
            ret |= ReportBuilderParams.MatterChoice;

            return ret;
        }

        /// <summary>
        /// Returns an RpARMatterAging whose Intervals hold one caption per aging bucket and whose
        /// AgingItems hold one row per aging item whose matter could be loaded; progress and
        /// cancellationToken are not consulted.
        /// </summary>
        public override object FetchData( IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            RpARMatterAging result = new RpARMatterAging();
            List<RpARMatterAgingItem> agingItems = new List<RpARMatterAgingItem>();
            List<string> intervals = new List<string>();

            if (string.IsNullOrEmpty(this.SubTitle))
                 this.SubTitle = this.GetDatesString();

            // The statistics restriction line goes first and the date text second; Trim removes
            // the leading newline when the restriction text is empty.
            this.SubTitle = (BTRpData.GetStatsRestrictionsSubTitle(this.Context) + Environment.NewLine + this.SubTitle).Trim();

            var iterL = BTAccountAging.GetIntervals( this.Context);

            if ( iterL != null)
            {
                foreach (var iter in iterL)
                {
                    var interS = "";

                    // An upper bound of 0 marks the open-ended last bucket: (30, 60) is formatted
                    // with TxtAging_X_to_Y, while (90, 0) is formatted with TxtAgingMore_X using
                    // only 90.
                    interS = iter.Item2 != 0
                        ? string.Format( JCReportingStrings.TxtAging_X_to_Y, iter.Item1, iter.Item2)
                        : string.Format( JCReportingStrings.TxtAgingMore_X, iter.Item1);

                    intervals.Add(interS);
                }
            }
            // When no preset criteria exist and no matters are chosen, PresetCriteria stays null
            // and the aging query below receives null criteria.
            if ( this.PresetCriteria is null)
            {
                var criteria = new Criteria();
                if ( this.MatterIds is not null && this.MatterIds.Any())
                {
                    AddMatterCriteria(
                        criteria,
                        IndexedDataEntity.Matter,
                        StandardAttributes.Id);

                    this.PresetCriteria = criteria;
                }
            }
            else
            {
                if ( this.MatterIds is not null && this.MatterIds.Any())
                {
                    AddMatterCriteria(
                        this.PresetCriteria as Criteria,
                        IndexedDataEntity.Matter,
                        StandardAttributes.Id);
                }
            }

            // Pages of 10000 rows are requested at start indexes 0, 10000, 20000 and so on; the
            // loop stops only after a page comes back empty, so one extra query always runs after
            // the last full or partial page.
            int startIndex = 0;
            int pageSize = 10000;
            bool runQuery = true;
            while ( runQuery)
            {
                var aging = BTAccountAging.GetAccountAgingReport(
                    false,
                    AccountAgingReportType.Detail,
                    this.Dates.End,
                    this.Context,
                    null,
                    null,
                    null,
                    this.PresetCriteria,
                    null,
                    (uint) pageSize,
                    (uint) startIndex);

                // An empty page still goes through the rest of the body, but it yields no matters
                // and no rows.
                runQuery = aging.Any();

                Matter m = null;
                var matters = new MatterCollection( this.Context);
                var matterIds = aging.Select( x => x.MatterId).Distinct().ToArray();

                // With no ids the collection is left unloaded, so the related loads below work on
                // an empty set.
                if (matterIds.Length > 0)
                    matters.Load( new Criterion( MatterEntity.Matter, StandardAttributes.Id, matterIds, Criterion.Operators.InList));

                var inters = matters.LoadRelatedIntervenors();
                var actrs = inters.LoadRelatedActors();
                inters.AssignActors( actrs);
                matters.AssignIntervenors( inters);

                var mattersDict = matters.ToDictionary( x => x.Id);

                foreach ( AccountAgingReportItem item in aging)
                {
                    // Aging items whose matter was not returned by the load are dropped from the
                    // report.
                    if ( !mattersDict.TryGetValue( item.MatterId, out m))
                        continue;

                    var ma = GetMatterAging( m);
                    ma.Aging_0 = item.Aging_0;
                    ma.Aging_1 = item.Aging_1;
                    ma.Aging_2 = item.Aging_2;
                    ma.Aging_3 = item.Aging_3;
                    ma.Aging_4 = item.Aging_4;
                    ma.Aging_5 = item.Aging_5;
                    ma.Aging_6 = item.Aging_6;
                    ma.Aging_7 = item.Aging_7;
                    ma.Aging_8 = item.Aging_8;
                    ma.Aging_9 = item.Aging_9;
                    ma.AgingTotal = item.AgingTotal;
                    ma.ProvBadDebt = item.ProvBadDebt;
                    ma.LastInvoice = item.LastInvoice;
                    ma.LastPay = item.LastPayment;

                    agingItems.Add( ma);
                }

                startIndex += pageSize;
            }

            result.AgingItems = agingItems;
            result.Intervals = intervals;

            return result;
        }

        /// <summary>
        /// Get or set the preset criteria.
        /// </summary>
        public ICriteria PresetCriteria { get; set; }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName
        {
            get
            {
                return "Transactions";
            }
        }

        /// <summary>
        /// Virtual so a derived builder can supply a different row type. It creates an
        /// RpARMatterCollectAgingItem, takes AdvanceFee from the trust summary Fee of this single
        /// matter, and sets CreditLimit only when the matter's credit limit info says the limit is
        /// in use. Otherwise CreditLimit keeps its default.
        /// </summary>
        protected virtual RpARMatterAgingItem GetMatterAging( Matter m)
        {
            var item = new RpARMatterCollectAgingItem( m);
            item.AdvanceFee = BTFinancial.ComputeTrustSummary(
                    new int[1] { m.Id},
                    this.Context,
                    null).Fee;

            var limitInfo = BTMatter.GetCreditLimitInfo( m);
            if ( limitInfo != null)
            {
                item.HasCreditLimit = limitInfo.IsUsedCreditLimit();

                if ( item.HasCreditLimit)
                    item.CreditLimit = limitInfo.CreditPriceLimit.GetValueOrDefault();
            }

            return item;
        }

        /// <summary>
        /// Maps the Matter, ERD, ERC and Payer view types to fixed view ids; any other value,
        /// Detail included, returns 0.
        /// </summary>
        public override int GetReportViewSystemId( int viewTypeId)
        {
            var vt = (AccountAgingReportType) viewTypeId;
            int ret = 0;

            switch (vt)
            {
                case AccountAgingReportType.Matter:
                    ret = 7;
                    break;
                case AccountAgingReportType.ERD:
                    ret = 12;
                    break;
                case AccountAgingReportType.ERC:
                    ret = 11;
                    break;
                case AccountAgingReportType.Payer:
                    ret = 10;
                    break;
            }

            return ret;
        }
    }
}
