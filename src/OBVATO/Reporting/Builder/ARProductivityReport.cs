/*
 * Builds per-employee productivity figures for a date range. It pages through detailed
 * invoiced-activity rows and sorts each row's time into a category based on its activity
 * definition. The time is added to period totals and, when recent enough, to current-week totals.
 * FetchData looks up the definition id sets once and builds criteria from Dates and any selected
 * matters. It then reads pages of 4995 rows until an empty page comes back, keeping one actor per
 * employee id. The returned RpARProductivity carries one ActorStats entry per employee seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Productivité des employées pour la période (semaine courant + période)
    /// </summary>
    public class ARProductivityReport : BaseReport, IReportBuilder
    {
        public ARProductivityReport(Context context)
            : this(context, null)
        {
        }

        public ARProductivityReport(Context context, DateRange range)
            : base(Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
            // Dates is null when the single-argument constructor is used.
            Dates = range;
            Title = "Productivité des employées";
            SubTitle = "";
        }

        public override int GetReportSystemId()
        {
            return 241;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // Adds the date range and matter choice flags to whatever the base allows, by bitwise
            // OR.
            return base.GetAvailableParams() | ReportBuilderParams.DateRange | ReportBuilderParams.MatterChoice;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Each category's id set is fetched once before paging, so classifying a row is only a
            // Contains lookup.
            var activeProdIds = OBVATO.Core.BusinessTools.BTActivityDefinition.GetCodeTypeDefinitionIds(
                ActivityCodeType.ActiveProduction, Context);
            var holidayIds = OBVATO.Core.BusinessTools.BTActivityDefinition.GetCodeTypeDefinitionIds(
                ActivityCodeType.NotBillableHeading, Context);
            var formationIds = OBVATO.Core.BusinessTools.BTActivityDefinition.GetCodeTypeDefinitionIds(
                ActivityCodeType.FormationHeading, Context);
            var illnessIds = OBVATO.Core.BusinessTools.BTActivityDefinition.GetCodeTypeDefinitionIds(
                ActivityCodeType.IllnessHeading, Context);
            var vacationIds = OBVATO.Core.BusinessTools.BTActivityDefinition.GetCodeTypeDefinitionIds(
                ActivityCodeType.VacationHeading, Context);

            var criteria = new Criteria();
            OBVATO.Core.BusinessTools.BTCriteria.AddDateRangeCriteria(criteria, IndexedDataEntity.Activity,
                IndexedActivityAttributes.StartTime, Dates);

            // The matter filter is added only when at least one matter is selected; otherwise
            // every matter in the date range is included.
            if (MatterIds != null && MatterIds.Any())
            {
                AddMatterCriteria(criteria, IndexedDataEntity.Matter, StandardAttributes.Id);
            }

            var prodRange = new RpARProductivity(Dates);

            var actors = new Dictionary<int, RpARProductivityActor>();

            // Paging stops only on an empty page, so a final short page still costs one more
            // query. For example, 10000 rows are read at offsets 0, 4995 and 9990, and the query
            // at 14985 returns nothing.
            var rowLimit = 4995;
            var offset = 0;
            var reportItems = BTInvoicedActivity.GetInvoicedActivityReportList(
                InvoicedActivityViewType.Detailed, false, Context, null, null, null, criteria, null,
                rowLimit, offset);

            while (reportItems.Count > 0)
            {
                foreach (var reportItem in reportItems)
                {
                    RpARProductivityActor productivityActor;
                    // The first row for an employee creates its actor; later rows reuse it.
                    if (!actors.TryGetValue(reportItem.EmployeeId, out productivityActor))
                    {
                        productivityActor = new RpARProductivityActor(reportItem.EmployeeId, Context);
                        actors[reportItem.EmployeeId] = productivityActor;
                    }

                    // Each row gets a fresh stats object, which is then added into the actor's
                    // totals.
                    var prodStats = new RpARProductivityStats();
                    var def = Singleton<ActivityDefinitionCachedCreator>.Instance.Create(reportItem.DefinitionId,
                        Context);

                    // The checks run in this order, so a definition found in several sets counts
                    // only in the first matching category. Only unclassified rows split their time
                    // into billable and non-billable plus PB.
                    if (activeProdIds.Contains(reportItem.DefinitionId))
                        prodStats.Office += reportItem.ElapsedTime;
                    else if (holidayIds.Contains(reportItem.DefinitionId))
                        prodStats.Holiday += reportItem.ElapsedTime;
                    else if (formationIds.Contains(reportItem.DefinitionId))
                        prodStats.Formation += reportItem.ElapsedTime;
                    else if (illnessIds.Contains(reportItem.DefinitionId))
                        prodStats.Illness += reportItem.ElapsedTime;
                    else if (vacationIds.Contains(reportItem.DefinitionId))
                        prodStats.Vacation += reportItem.ElapsedTime;
                    else
                    {
                        prodStats.OtherFA += reportItem.TimeBillable ?? 0;
                        prodStats.OtherNF += (reportItem.TimeNonBillable ?? 0) + (reportItem.TimePB ?? 0);
                    }

                    // The amount split is separate from the time category. Any nonzero billable
                    // time or fee counts fixed plus hourly fees as billed; otherwise rate times
                    // elapsed time is the unbilled value, e.g. rate 200 × 1.5 = 300 into MntNF.
                    if ((reportItem.TimeBillable ?? 0) != 0 || (reportItem.FeeBillableFixed ?? 0) != 0 || (reportItem.FeeBillableHourly ?? 0) != 0)
                    {
                        prodStats.MntFA += (reportItem.FeeBillableFixed ?? 0) + (reportItem.FeeBillableHourly ?? 0);
                    }
                    else
                    {
                        prodStats.MntNF += reportItem.FeeRate * reportItem.ElapsedTime;
                    }

                    productivityActor.Period.Add(prodStats);

                    // Every row counts toward Period, but only rows on or after WeekStart also
                    // count toward Week.
                    if (reportItem.OccurredOn >= prodRange.WeekStart)
                    {
                        productivityActor.Week.Add(prodStats);
                    }
                }

                offset += rowLimit;
                reportItems = BTInvoicedActivity.GetInvoicedActivityReportList(
                    InvoicedActivityViewType.Detailed, false, Context, null, null, null, criteria, null,
                    rowLimit, offset);
            }

            prodRange.ActorStats = actors.Values.ToList();
            return prodRange;
        }

        public override long GetCount()
        {
            // Always returns 0, whatever data exists.
            return 0;
        }

        public override string DataName
        {
            get { return "Productivity"; }
        }
    }
}
