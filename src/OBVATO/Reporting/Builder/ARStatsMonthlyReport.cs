/*
 * Builds per-actor ledger statistics that compare each of the last twelve months with the same
 * month one year earlier. FetchData fixes the date range, loads client ledger transactions over
 * the full 24 months, and then pages through invoiced time month by month. It adds both into one
 * RpARStatsActorMonthly per actor, found or created through GetActorStats. The virtual GetActor
 * overloads decide which actor each amount is credited to, and the three subclasses override them
 * to group by the matter's ERD or ERC actor or by employee.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Base report with system id 274; the subclasses change only which actor a transaction or time
    /// entry is grouped under.
    /// </summary>
    public class ARStatsMonthlyReport : BaseReport, IReportBuilder
    {

        #region Constructors

        /// <summary>
        /// Passes a null range; FetchData reads Dates.End right away, so Dates must be assigned
        /// before it runs.
        /// </summary>
        public ARStatsMonthlyReport(Context context) : this(context, null) { }
        public ARStatsMonthlyReport(Context context, DateRange range) : base(context)
        {
            Dates = range;
            Title = "Statistique";
            SubTitle = "";
        }
        #endregion

        /// <summary>
        /// The three subclasses return this same id from GetParentSystemId.
        /// </summary>
        public override int GetReportSystemId()
        {
            return 274;
        }
        public override ReportBuilderParams GetAvailableParams()
        {
            // Adds date range, employee and matter choices to whatever parameters the base report
            // already offers.
            return base.GetAvailableParams()  | ReportBuilderParams.DateRange | ReportBuilderParams.EmployeeChoice | ReportBuilderParams.MatterChoice;
        }

        
        #region Methods
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // A missing end date means the twelve months end with the current month.
            if (Dates.End == null) Dates.End = DateTime.Today;
            // Any end date is moved to the last day of its month, so every period covers whole
            // months.
            if (Dates.End != Dates.End.Value.LastDayOfMonth()) Dates.End = Dates.End.Value.LastDayOfMonth();
            // If End is the last day of month M, End plus one day is the first of M+1, and one
            // year back gives the first of M+1 a year earlier, which is exactly twelve whole
            // months.
            Dates.Start = Dates.End.Value.AddDays(1).AddYears(-1);
            // The subtitle is taken here, before Start is widened, so it shows only the reported
            // twelve months and not the comparison year.
            SubTitle = GetDatesString();

            // Start moves back one more year so the ledger query covers both the comparison and
            // the current months, 24 months in all; Dates keeps this wider start after FetchData
            // returns.
            Dates.Start = Dates.Start.Value.AddYears(-1);
            // Trim drops the leading line break when the restrictions subtitle is empty.
            SubTitle = (BTRpData.GetStatsRestrictionsSubTitle(Context) + Environment.NewLine + SubTitle).Trim();
            List<RpARStatsActorMonthly> data = new List<RpARStatsActorMonthly> ();

            SubLedgerTransactionCollection bills = new SubLedgerTransactionCollection(Context);
            Criteria crit = new Criteria();
            // Only client transaction types are kept; the date, matter choice and matter
            // permission criteria are then joined to this.
            crit.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, BTSubLedgerTransaction.ClientTransactionTypes, Criterion.Operators.IN), Criteria.LogicalOperartors.And);
            BTCriteria.AddDateRangeCriteria(crit, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, Dates);
            AddMatterCriteria(crit, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);
            ICriteria matterPermCriteria = BTMatter.GetAllowedMatterIdsCriteria(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, Context);
            bills.Load(BTCriteria.JoinCriteria(crit, matterPermCriteria));

            // Each tuple pairs a recent month (Item1) with the same month one year earlier
            // (Item2); tmpDate starts at the widened Start, so it walks the older year.
            List<Tuple<DateRange, DateRange>> periods = new List<Tuple<DateRange, DateRange>>();
            DateTime tmpDate = Dates.Start.Value;
            for(int i =0; i < 12; i++)
            {
                DateRange p1 = new DateRange(tmpDate, tmpDate.LastDayOfMonth());
                DateRange p2 = new DateRange(tmpDate.AddYears(1), tmpDate.AddYears(1).LastDayOfMonth());
                // Item1 is p2, the later month, so Item1 is always the current month and Item2 the
                // comparison month.
                periods.Add(new Tuple<DateRange, DateRange>(p2, p1));
                tmpDate = tmpDate.AddMonths(1);
            }

            // A null set means no actor filter; the Where clauses below then let every row
            // through.
            HashSet<int> actorIds = GetActorIds();


            foreach (ClientTransaction trans in bills.OfType<ClientTransaction>().OrderBy(x => x.Id))
            {
                foreach (SubLedgerDistribution distr in trans.Distribution.Where(x => actorIds == null || actorIds.Contains(x.ActorId)))
                {
                    RpActor actor = GetActor(trans, distr);
                    RpARStatsActorMonthly actorStats = GetActorStats(data, actor, periods);

                    DateTime transDate = trans.TransDate.Value;
                    RpARStatsSummary current = null;
                    // A transaction date is looked up among the current months first and, only if
                    // none matches, among the comparison months; a date outside both windows adds
                    // nothing.
                    var currentPeriod = actorStats.Periods.FirstOrDefault(x => transDate >= x.CurrentStart && transDate <= x.CurrentEnd);
                    if (currentPeriod != null)
                    {
                        current = currentPeriod.Current;
                    }
                    else
                    {
                        currentPeriod = actorStats.Periods.FirstOrDefault(x => transDate >= x.CompareStart && transDate <= x.CompareEnd);
                        if (currentPeriod != null) current = currentPeriod.Compare;
                    }
                    if (current != null) current.Add(new RpARStatsSummary(trans, distr));
                }
            }

            //TIME
            SortDescriptor sortTimes = new SortDescriptor();
            // Sorting by ID keeps the pages stable while the offset moves forward.
            sortTimes.Add(EventEntity.INVOICEDACTIVITY, StandardAttributes.ID, SortOrder.Ascending);
            foreach (var period in periods)
            {
                crit = new Criteria();
                // Each query covers only the current month of this pair, so the time found here
                // goes only into that month's current totals.
                BTCriteria.AddDateRangeCriteria(crit, EventEntity.INVOICEDACTIVITY, ActivityTimeAttributes.OccurredOn, new DateRange(period.Item1.Start, period.Item1.End));
                AddMatterCriteria(crit, IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId);
                // Keeps only rows that have an invoiced activity ID.
                crit.Add(new Criterion(EventEntity.INVOICEDACTIVITY, StandardAttributes.ID, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);

                // Page size; the while loops below request pages at growing offsets until a page
                // comes back empty.
                int count = 4995;
                int offset = 0;

                Core.DataObjects.InvoicedActivityReport list = BTInvoicedActivity.GetInvoicedActivityReportList(InvoicedActivityViewType.Detailed, false, Context, sortTimes, null, null, crit, null, count, offset);
                while (list.Count > 0)
                {
                    // The filter checks EmployeeId even when a subclass groups the hours under the
                    // ERD or ERC actor.
                    foreach (InvoicedActivityReportItem time in list.Where(x => actorIds == null || actorIds.Contains(x.EmployeeId)))
                    {
                        RpActor actor = GetActor(time);
                        RpARStatsActorMonthly actorStats = GetActorStats(data, actor, periods);

                        decimal billingTime = time.TimeBillable.GetValueOrDefault();
                        decimal nonBillingTime = time.TimeNonBillable.GetValueOrDefault();

                        // The period is found by matching its current start date to this month's
                        // start, so hours go only to the month that was queried.
                        RpARStatsPeriod p = actorStats.Periods.FirstOrDefault(x => period.Item1.Start == x.CurrentStart);
                        if (p != null)
                        {
                            p.RecordedCurrentTimeBill += billingTime;
                            p.RecordedCurrentTimeNB += nonBillingTime;
                        }
                    }
                    offset += count;
                    list = BTInvoicedActivity.GetInvoicedActivityReportList(InvoicedActivityViewType.Detailed, false, Context, sortTimes, null, null, crit, null, count, offset);
                }

                crit = new Criteria();
                // Same paging as above, now for the comparison month of the pair, adding to the
                // compare totals.
                BTCriteria.AddDateRangeCriteria(crit, EventEntity.INVOICEDACTIVITY, ActivityTimeAttributes.OccurredOn, new DateRange(period.Item2.Start, period.Item2.End));
                AddMatterCriteria(crit, IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId);
                crit.Add(new Criterion(EventEntity.INVOICEDACTIVITY, StandardAttributes.ID, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);

                offset = 0;
                list = BTInvoicedActivity.GetInvoicedActivityReportList(InvoicedActivityViewType.Detailed, false, Context, sortTimes, null, null, crit, null, count, offset);
                while (list.Count > 0)
                {
                    foreach (InvoicedActivityReportItem time in list.Where(x => actorIds == null || actorIds.Contains(x.EmployeeId)))
                    {
                        RpActor actor = GetActor(time);
                        RpARStatsActorMonthly actorStats = GetActorStats(data, actor, periods);

                        decimal billingTime = time.TimeBillable.GetValueOrDefault();
                        decimal nonBillingTime = time.TimeNonBillable.GetValueOrDefault();

                        // Comparison months are matched on CompareStart, which GetActorStats
                        // copied from Item2 of the same tuple.
                        RpARStatsPeriod p = actorStats.Periods.FirstOrDefault(x => period.Item2.Start == x.CompareStart);
                        if (p != null)
                        {
                            p.RecordedCompareTimeBill += billingTime;
                            p.RecordedCompareTimeNB += nonBillingTime;
                        }
                    }
                    offset += count;
                    list = BTInvoicedActivity.GetInvoicedActivityReportList(InvoicedActivityViewType.Detailed, false, Context, sortTimes, null, null, crit, null, count, offset);
                }
            }

            return data;
        }
        /// <summary>
        /// The base report credits each distribution line to the actor on that line.
        /// </summary>
        public virtual RpActor GetActor(ClientTransaction trans, SubLedgerDistribution distribution)
        {
            return RpActor.CreateWithCache(distribution.ActorId, trans.Context);
        }
        /// <summary>
        /// Time entries are credited to the employee who recorded them.
        /// </summary>
        public virtual RpActor GetActor(InvoicedActivityReportItem time)
        {
            return RpActor.CreateWithCache(time.EmployeeId, time.Context);
        }

        /// <summary>
        /// Linear search by actor id; a missing actor gets a fresh entry with all twelve period
        /// pairs, appended to data, so later rows for that actor add to the same object.
        /// </summary>
        public RpARStatsActorMonthly GetActorStats(List<RpARStatsActorMonthly> data, RpActor actor, List<Tuple<DateRange, DateRange>> periods)
        {
            RpARStatsActorMonthly actorStats = data.FirstOrDefault(x => x.ActorId == actor.Id);
            if (actorStats == null)
            {
                actorStats = new RpARStatsActorMonthly();
                actorStats.ActorId = actor.Id;
                actorStats.ActorName = actor.FullName;
                actorStats.Periods = new List<RpARStatsPeriod>();
                // Periods follow the tuple order, oldest month pair first, with Item1 as current
                // and Item2 as comparison.
                foreach (var period in periods)
                {
                    RpARStatsPeriod p = new RpARStatsPeriod();
                    p.CurrentStart = period.Item1.Start.Value;
                    p.CurrentEnd = period.Item1.End.Value;
                    p.CompareStart = period.Item2.Start.Value;
                    p.CompareEnd = period.Item2.End.Value;
                    actorStats.Periods.Add(p);
                }
                data.Add(actorStats);
            }
            return actorStats;
        }
        /// <summary>
        /// Always 0; no row count is computed before fetching.
        /// </summary>
        public override long GetCount()
        {
            return 0;
        }
        #endregion


        #region Properties


        public override string DataName
        {
            get
            {
                return "Stats";
            }
        }
        /// <summary>
        /// Explicit actor choices win; if there are none, a stats restriction level narrows to the
        /// actors the permission manager allows, and with no restriction null is returned.
        /// </summary>
        public HashSet<int> GetActorIds()
        {
            if (ActorIds != null && ActorIds.Any()) return new HashSet<int>(ActorIds);
            RestrictionLevel rLevel = Context.GetCurrentRestrictionStats();
            if (rLevel != RestrictionLevel.NONE) return new HashSet<int>(Singleton<PermissionManager>.Instance.GetActorIdsFromRestriction(rLevel, Context));
            return null;
        }

        #endregion
    }



    /// <summary>
    /// Groups amounts under the matter's ERD actor instead of the employee, as sub-report 1066 of
    /// report 274.
    /// </summary>
    public class ARStatsMonthlyReportByERD : ARStatsMonthlyReport
    {
        public ARStatsMonthlyReportByERD(Context context) : base(context, null) { }
        public ARStatsMonthlyReportByERD(Context context, DateRange range) : base(context, range)
        {
        }

        public override int GetReportSystemId()
        {
            return 1066;
        }
        public override int GetParentSystemId()
        {
            return 274;
        }
        

        public override RpActor GetActor(ClientTransaction trans, SubLedgerDistribution distribution)
        {
            // The transaction's matter decides the actor, so all distribution lines of one
            // transaction go to the same ERD actor.
            RpMatterInfos info = RpMatterInfos.CreateWithCache(trans.MatterId, trans.Context);
            return RpActor.CreateWithCache(info.ERDId, trans.Context);
        }
        public override RpActor GetActor(InvoicedActivityReportItem time)
        {
            // For time, the ERD actor comes straight from the report item.
            return RpActor.CreateWithCache(time.ERDActorId, time.Context);
        }
    }



    /// <summary>
    /// Same as the ERD variant but grouped under the matter's ERC actor, as sub-report 1067.
    /// </summary>
    public class ARStatsMonthlyReportByERC : ARStatsMonthlyReport
    {
        public ARStatsMonthlyReportByERC(Context context) : base(context, null) { }
        public ARStatsMonthlyReportByERC(Context context, DateRange range) : base(context, range)
        {
        }
        
        public override int GetReportSystemId()
        {
            return 1067;
        }
        public override int GetParentSystemId()
        {
            return 274;
        }
        

        public override RpActor GetActor(ClientTransaction trans, SubLedgerDistribution distribution)
        {
            RpMatterInfos info = RpMatterInfos.CreateWithCache(trans.MatterId, trans.Context);
            // Every distribution line of a transaction is credited to its matter's ERC actor.
            return RpActor.CreateWithCache(info.ERCId, trans.Context);
        }
        public override RpActor GetActor(InvoicedActivityReportItem time)
        {
            return RpActor.CreateWithCache(time.ERCActorId, time.Context);
        }
    }



    /// <summary>
    /// Uses the same actor choice as the base report, under its own system id 1068 with parent 274.
    /// </summary>
    public class ARStatsMonthlyReportByEmployee : ARStatsMonthlyReport
    {
        public ARStatsMonthlyReportByEmployee(Context context) : base(context, null) { }
        public ARStatsMonthlyReportByEmployee(Context context, DateRange range) : base(context, range)
        {
        }

        public override int GetReportSystemId()
        {
            return 1068;
        }
        public override int GetParentSystemId()
        {
            return 274;
        }
        

        public override RpActor GetActor(ClientTransaction trans, SubLedgerDistribution distribution)
        {
            return RpActor.CreateWithCache(distribution.ActorId, trans.Context);
        }
        public override RpActor GetActor(InvoicedActivityReportItem time)
        {
            return RpActor.CreateWithCache(time.EmployeeId, time.Context);
        }
    }
}
