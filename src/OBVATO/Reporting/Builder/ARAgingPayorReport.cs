/*
 * Builds an accounts-receivable aging report split by matter and payor, as of the end of the
 * selected date range. FetchData first turns the aging interval bounds into column labels and
 * folds any selected matters into PresetCriteria. It then pages through the payer aging rows,
 * loads the matters those rows refer to along with their intervenors and actors, and copies each
 * row's aging buckets onto an item built by GetMatterPayorAging. The labels and items are returned
 * together in one RpARMatterAging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.Patterns;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;


namespace OBVATO.Reporting.Builder
{
    public class ARAgingPayorReport : BaseReport, IReportBuilder
    {
        //
        // Construteur
        //
        public ARAgingPayorReport(Context context) : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
            this.Title = JCReportingStrings.ARAgingReportModalTitle;
        }

        //
        // Interface impl.
        //
        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARReceivablePayorList;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // Adds the date range and matter selection flags to whatever the base already offers;
            // FetchData reads only Dates.End from the range, as the aging cut-off date.
            return base.GetAvailableParams() | ReportBuilderParams.DateRange
                                             | ReportBuilderParams.MatterChoice;
        }

        /// <summary>
        /// The returned object is an RpARMatterAging whose Intervals holds the labels and whose
        /// AgingItems holds one entry per aging row that has a loaded matter.
        /// </summary>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var items = new RpARMatterAging();
            var aging = new List<RpARMatterAgingItem>();
            var intervals = new List<string>();
            // The dates line is placed above the existing subtitle, and the restrictions line
            // above that; Trim drops the leading line break when the restrictions text is empty.
            SubTitle = GetDatesString() + Environment.NewLine + SubTitle;
            SubTitle = (BTRpData.GetStatsRestrictionsSubTitle(Context) + Environment.NewLine + SubTitle).Trim();
            var intr = BTAccountAging.GetIntervals(Context);
            if (intr != null)
            {
                foreach (var tuple in intr)
                {
                    // A zero upper bound marks the open-ended last bucket: a pair (0, 30) gets the
                    // "X to Y" label, while (120, 0) gets the "more than X" label.
                    var interval = tuple.Item2 != 0
                        ? string.Format(JCReportingStrings.TxtAging_X_to_Y, tuple.Item1, tuple.Item2)
                        : string.Format(JCReportingStrings.TxtAgingMore_X, tuple.Item1);
                    intervals.Add(interval);
                }
            }
            // A preset filter gets the matter condition added to it; otherwise a new filter is
            // stored only when matters were chosen, and PresetCriteria stays null when none were.
            if (PresetCriteria == null)
            {
                var criteria = new Criteria();
                if (MatterIds != null && MatterIds.Any())
                {
                    AddMatterCriteria(criteria, null, AccountAgingReportAttributes.MatterId);
                    PresetCriteria = criteria;
                }
            }
            else
            {
                if (MatterIds != null && MatterIds.Any())
                {
                    AddMatterCriteria(PresetCriteria as Criteria, null,
                        AccountAgingReportAttributes.MatterId);
                }
            }
            // Rows are read in pages of 10000, so skip goes 0, 10000, 20000 and so on; the loop
            // ends only after a page comes back empty, which costs one last query that returns
            // nothing.
            var skip = 0;
            var take = 10000;
            var canfetch = true;
            //boucle 16 février 2023
            while (canfetch)
            {
                var accountAgingReport = BTAccountAging.GetAccountAgingReport(
                    false,
                    AccountAgingReportType.Payer,
                    Dates.End,
                    Context,
                    null,
                    null,
                    null,
                    PresetCriteria,
                    null,
                    (uint)take,
                    (uint)skip);
                canfetch = accountAgingReport.Any();
                var matters = new MatterCollection(Context);
                var ids = accountAgingReport.Select(x => x.MatterId).Distinct().ToArray();
                // Matters are loaded only when the page has matter ids; with an empty page the
                // collection stays empty and the rest of the pass adds nothing.
                if (ids.Length > 0)
                {
                    matters.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, ids, Criterion.Operators.IN),
                        0, 0);
                }
                // Intervenors and their actors are attached to the loaded matters before any item
                // is built, so each item gets a matter with its related parties filled in.
                var related = matters.LoadRelatedIntervenors(null);
                var actors = related.LoadRelatedActors(null);
                related.AssignActors(actors);
                matters.AssignIntervenors(related);
                var mattersDict = matters.ToDictionary(x => x.Id);
                Matter matter = null;
                foreach (var reportItem in accountAgingReport)
                {
                    // A row whose matter was not loaded is skipped and never appears in the
                    // report.
                    if (!mattersDict.TryGetValue(reportItem.MatterId, out matter)) continue;
                    // The payor actor is resolved from the row's PayerId through the cached
                    // creator, once per row.
                    var payor = Singleton<ActorCachedCreator>.Instance.Create(reportItem.PayerId,
                        Context);
                    var item = GetMatterPayorAging(matter, payor);
                    item.Aging_0 = reportItem.Aging_0;
                    item.Aging_1 = reportItem.Aging_1;
                    item.Aging_2 = reportItem.Aging_2;
                    item.Aging_3 = reportItem.Aging_3;
                    item.Aging_4 = reportItem.Aging_4;
                    item.Aging_5 = reportItem.Aging_5;
                    item.Aging_6 = reportItem.Aging_6;
                    item.Aging_7 = reportItem.Aging_7;
                    item.Aging_8 = reportItem.Aging_8;
                    item.Aging_9 = reportItem.Aging_9;
                    item.AgingTotal = reportItem.AgingTotal;
                    aging.Add(item);
                }
                skip += take;
            }

            items.AgingItems = aging;
            items.Intervals = intervals;
            return items;
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName
        {
            get { return "Transactions"; }
        }

        /// <summary>
        /// Overridable factory, so a derived report can return its own item type for each matter
        /// and payor pair.
        /// </summary>
        protected virtual RpARMatterPayorAgingItem GetMatterPayorAging(Matter m, Actor a)
        {
            return new RpARMatterPayorAgingItem(m, a);
        }

        //
        // Propriété
        //
        public ICriteria PresetCriteria { get; set; }
    }
}
