/*
 * Lists the matters whose open date or close date falls within the report date range, optionally
 * restricted to a given set of matter ids. GetCriteria builds the filter and, when no end date is
 * set, fills it with the current time on the report's own Dates, so FetchData and GetCount both
 * leave that end date set. FetchData counts matches to size progress, loads them in pages of up to
 * 1000 sorted by id with classifications, intervenors and metadata attached, and wraps each matter
 * as a full-info entry with statistics.
 */
namespace OBVATO.Reporting.Builder
{
    using Core;
    using Core.DataObjects;
    using Core.DocGenerator.BusinessTools;
    using Core.Filter;
    using Core.Types;
    using Reporting.Resources;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Utilities.Helpers;

    public class OpenOrCloseMatterReport : BaseReport, IReportBuilder
    {
        public OpenOrCloseMatterReport(Context context)
            : this(context, null) { }

        public OpenOrCloseMatterReport(Context context, IEnumerable<int> ids)
            : base(context)
        {
            // A null sequence leaves MatterIds unset, which GetCriteria reads as no id
            // restriction.
            if (ids != null) MatterIds = ids.ToArray();
            Title = "Liste de dossiers ouverts ou fermés durant une période";
            SubTitle = "";
        }

        public override int GetReportSystemId() => 42;

        public override OBVATO.Core.DocGenerator.BusinessTools.ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams()
                   | ReportBuilderParams.DateRange;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = new CancellationToken?())
        {
            if (progress != null)
            {
                progress.Reset(JCReportingStrings.TxtGeneratingReport);
                progress.IncrementValue(null, TemplateRef != null &&
                                              TemplateRef.Name != null
                                                  ? TemplateRef.Name.Value
                                                  : Title);
            }

            // Puts the date text on its own line ahead of whatever SubTitle already holds; it runs
            // before GetCriteria, which is where an empty end date is filled in.
            SubTitle = GetDatesString() + Environment.NewLine + SubTitle;
            var result = new List<RpMatterInfos>();
            var matters = new MatterCollection(Context);
            var criteria = GetCriteria();
            var itemsCount = matters.QueryCount(criteria);
            if (progress != null)
            {
                progress.Maximum = itemsCount;
                progress.Value = 0;
            }
            // Each page uses a fresh collection sorted by Id so offset and limit windows stay
            // consistent across pages.
            var report = EnumerableHelper.Paginate(itemsCount, (offset, limit) =>
                                                 {
                                                     matters = new MatterCollection(Context);
                                                     matters.SortDescriptor.Add(MatterEntity.Matter, StandardAttributes.Id);
                                                     matters.Load(criteria, offset, limit);
                                                     // Matter classifications go through the full chain:
                                                     // links, their items, the items' definitions, then
                                                     // assigned back upward into the matters.
                                                     var reportClassificationItemLinkCollection = matters.LoadRelatedClassifications();
                                                     var reportClassificationItemCollection =
                                                         reportClassificationItemLinkCollection.
                                                             LoadRelatedClassificationItems();
                                                     var reportClassificationDefCollection =
                                                         reportClassificationItemCollection.
                                                             LoadRelatedClassificationDefs();
                                                     reportClassificationItemCollection.
                                                         AssignClassificationDefs(
                                                             reportClassificationDefCollection);
                                                     reportClassificationItemLinkCollection.
                                                         AssignClassificationItems(
                                                             reportClassificationItemCollection);
                                                     matters.AssignClassifications(
                                                         reportClassificationItemLinkCollection);

                                                     var intervenors =
                                                         matters.LoadRelatedIntervenors();
                                                     // Intervenor classification links are assigned
                                                     // directly, without the item and definition loading
                                                     // done for the matters.
                                                     reportClassificationItemLinkCollection =
                                                         intervenors.LoadRelatedClassifications();
                                                     intervenors.AssignClassifications(
                                                         reportClassificationItemLinkCollection);
                                                     matters.AssignIntervenors(intervenors);

                                                     var reportMetadataCollection =
                                                         matters.LoadRelatedMetaDatas();
                                                     matters.AssignMetaDatas(reportMetadataCollection);
                                                     return matters;
                                                 }, 1000);
            // One full-info entry per matter, counted for progress.
            foreach (var matter in report)
            {
                result.Add(new RpMatterFullInfosWithStats(matter));
                if (progress != null)
                {
                    progress.Value++;
                }

                // Checked after the current matter is added, so cancelling returns the entries
                // built so far.
                if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                {
                    break;
                }
            }
            return result;
        }

        private ICriteria GetCriteria()
        {
            // Writes the current time into Dates.End when empty; this persists on the instance, so
            // later calls reuse that moment instead of a new one.
            Dates.End = Dates.End ?? DateTime.Now;
            var openDateBeetween = new Criteria();
            var closeDateBetween = new Criteria();
            var globalRangeCriteria = new Criteria();
            // Only a null MatterIds skips the restriction; a non-null empty array still adds an In
            // criterion over an empty set.
            if (MatterIds != null)
            {
                globalRangeCriteria.Add(new Criterion(MatterEntity.MatterInfo, StandardAttributes.Id, MatterIds, Criterion.Operators.In));
            }
            // Without a start date only the upper bound applies, so every matter opened or closed
            // up to the end day can match.
            if (Dates.Start != null)
            {                
                openDateBeetween.Add(new Criterion(MatterEntity.MatterInfo, LifetimeAttributes.OpenDate,
                                                Dates.Start.Value, Criterion.Operators.GreaterThanOrEqual));
                closeDateBetween.Add(new Criterion(MatterEntity.MatterInfo, LifetimeAttributes.CloseDate,
                                   Dates.Start.Value, Criterion.Operators.GreaterThanOrEqual));
            }
            // Open date and close date both use < end + 1 day, so an open or close at any time on
            // the end day counts: end 2020-03-31 00:00 admits dates up to 2020-03-31 23:59:59.
            openDateBeetween.Add(new Criterion(MatterEntity.MatterInfo, LifetimeAttributes.OpenDate,
                        Dates.End.Value.AddDays(1), Criterion.Operators.LessThan));
            closeDateBetween.Add(new Criterion(MatterEntity.MatterInfo, LifetimeAttributes.CloseDate,
                                Dates.End.Value.AddDays(1), Criterion.Operators.LessThan));
            // The id restriction and the date group are added together to one criteria; inside the
            // date group the open range and close range are joined with Or.
            var finalMatterRanges = new Criteria();
            finalMatterRanges.Add(globalRangeCriteria);
            var criteriaOnDates = new Criteria();
            criteriaOnDates.Add(openDateBeetween);
            // With Or, a matter qualifies through either date: for a range of 2020-01-01 to
            // 2020-03-31, one opened 2019-12-15 and closed 2020-02-10 matches through its close
            // date, and one opened 2020-02-01 and still open matches through its open date.
            criteriaOnDates.Add(closeDateBetween, Criteria.LogicalOperartors.Or);
            finalMatterRanges.Add(criteriaOnDates);
            return finalMatterRanges;
        }

        public override long GetCount()
        {
            // Shares GetCriteria with FetchData, so it also fills an empty end date with the
            // current time.
            var matters = new MatterCollection(Context);
            var matterCriteria = GetCriteria();
            return matters.QueryCount(matterCriteria);
        }

        public override string DataName
        {
            get { return "Matters"; }
        }
    }
}
