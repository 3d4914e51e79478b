/*
 * Produces a per-matter aging report of work in progress, returned as an RpTecMatterAging.
 * FetchData builds the interval labels, loads a TECAgingReport of aging buckets under the combined
 * restrictions, then loads the matters in batches. Each batch adds credit-limit details to the
 * report rows and adds receivables from an ARSummaryReport for the same matters. The base class
 * works with an unrestricted context derived from the caller's, while the caller's own context is
 * kept in UserContext and used only for the restrictions subtitle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;

namespace OBVATO.Reporting.Builder
{
    public class TecAgingReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// The base receives an unrestricted context, so loads are not limited by the caller's
        /// permissions; the original context is stored in UserContext.
        /// </summary>
        public TecAgingReport(Context context)
            : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
            Title = "Liste des travaux en cours";
            SubTitle = "";
            UserContext = context;
        }

        public TecAgingReport(Context context, DateRange range)
            : this(context)
        {
            Dates = range;
        }

        public int[] ActivityIds { get; set; }

        public ICriteria TECAgingReportCriteria { get; set; }

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARTecAging;
        }

        /// <summary>
        /// Matter, ERC and ERD share one view; any view type not listed maps to 0.
        /// </summary>
        public override int GetReportViewSystemId(int viewTypeId)
        {
            var viewType = (TECAgingReportType)viewTypeId;
            int viewSystemId;
            switch (viewType)
            {
                case TECAgingReportType.Matter:
                case TECAgingReportType.ERC:
                case TECAgingReportType.ERD:
                    viewSystemId = (int)ReportViewSystemType.AttorneyMatterAgingReport;
                    break;
                case TECAgingReportType.Client:
                    viewSystemId = (int)ReportViewSystemType.MatterAgingWithValueReport;
                    break;
                case TECAgingReportType.Employee:
                    viewSystemId = (int)ReportViewSystemType.CreditLimitReport;
                    break;
                case TECAgingReportType.EmployeeMatter:
                    viewSystemId = (int)ReportViewSystemType.MatterAgingReport;
                    break;
                default:
                    viewSystemId = 0;
                    break;
            }
            return viewSystemId;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams() | ReportBuilderParams.MatterChoice | ReportBuilderParams.DateRange;
        }

        public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            var watch = LoggerHelper.GetWatch(Log, Logger.Level.Diagnostic);
            var data = new RpTecMatterAging();
            var matterItems = new List<RpTecMatterAgingItem>();
            var intervals = new List<string>();


            // The date text is used only when no subtitle was set, then the restrictions text is
            // put in front and the result trimmed, so an empty restrictions text leaves no leading
            // newline.
            if (string.IsNullOrEmpty(SubTitle))
                SubTitle = GetDatesString();
            this.SubTitle = (BTRpData.GetStatsRestrictionsSubTitle(this.UserContext) + Environment.NewLine + this.SubTitle).Trim();
            var intervalParams = BTTEC.GetIntervals(Context);
            if (intervalParams != null)
            {
                foreach (var interval in intervalParams)
                {
                    // An upper bound of 0 marks the open-ended last bucket: (30, 60) uses the "X
                    // to Y" text, while (90, 0) uses the "more than X" text.
                    var intervalStr = interval.Item2 != 0 ? string.Format(JCReportingStrings.TxtAging_X_to_Y, interval.Item1, interval.Item2) : string.Format(JCReportingStrings.TxtAgingMore_X, interval.Item1);
                    intervals.Add(intervalStr);
                }
            }

            var report = new TECAgingReport(Context);

            // Dates.End is read here, so Dates must be set before FetchData runs, for instance
            // through the constructor that takes a range.
            report.LimitDate = Dates.End;
            report.ReportType = TECAgingReportType.Matter;

            var baseRestriction = new Criteria();


            if (this.TECAgingReportCriteria != null && !this.TECAgingReportCriteria.IsEmpty)
            {
                baseRestriction.Add(this.TECAgingReportCriteria);
            }

            // Activity ids take precedence; matter ids restrict the report only when no activity
            // ids are given.
            if (ActivityIds != null && ActivityIds.Length > 0)
            {
                baseRestriction.Add(new Criterion(IndexedDataEntity.Activity, StandardAttributes.Id, ActivityIds.ToArray(), Criterion.Operators.In));
            }
            else if (MatterIds != null && MatterIds.Length > 0)
            {
                baseRestriction.Add(new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, MatterIds, Criterion.Operators.In));
            }

            // The caller's restrictions are joined with the TEC restriction for the Matter report
            // type before loading.
            var criteria = BTCriteria.JoinCriteria(baseRestriction, BTTEC.GetTECRestriction(Context, report.ReportType));
            report.Load(criteria);
            var matterIds = report.Select(x => x.MatterId).Distinct();
            // Matter ids are split into batches of at most 999, which keeps each In criterion to
            // that many values; 2,500 matters give batches of 999, 999 and 502.
            foreach (var matterBatch in matterIds.Partition(999))
            {
                var matters = new MatterCollection(Context);
                // An empty batch leaves the collection unloaded, so the lookup below finds nothing
                // and the batch adds no rows.
                if (matterBatch.Any())
                    matters.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, matterBatch.ToArray(), Criterion.Operators.In));

                var intervenors = matters.LoadRelatedIntervenors();
                var itemClassifications = intervenors.LoadRelatedClassifications();
                intervenors.AssignClassifications(itemClassifications);
                matters.AssignIntervenors(intervenors);

                var matterById = matters.ToDictionary(x => x.Id);
                Matter matter = null;
                // The whole report is scanned in every batch, but the lookup skips rows whose
                // matter is not in the current batch, so each row is added exactly once across all
                // batches.
                foreach (var reportItem in report)
                {
                    if (!matterById.TryGetValue(reportItem.MatterId, out matter))
                    {
                        continue;
                    }
                    // The item takes its matter and credit-limit fields from the matter, then the
                    // ten buckets and the total are copied from the report row.
                    var item = GetMatterAging(matter);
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

                    matterItems.Add(item);
                }

                //CAR

                var summary = new ARSummaryReport(Context);
                summary.LimitDate = this.Dates.End;
                // Receivables are limited to client and trust transaction types and to the matters
                // in the current batch.
                var arcriteria = new Criteria();
                var transactionTypes = new List<SubLedgerTransactionType>();
                transactionTypes.AddRange(BTSubLedgerTransaction.ClientTransactionTypes);
                transactionTypes.AddRange(BTSubLedgerTransaction.TrustTransactionTypes);
               arcriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, transactionTypes.Select(x => (int)x).ToArray(), Criterion.Operators.In));
                arcriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, matterBatch.ToArray(), Criterion.Operators.In));
                summary.Load(arcriteria);
                foreach (var reportItem in summary)
                {
                    if (!matterById.TryGetValue(reportItem.MatterId, out matter))
                    {
                        continue;
                    }
                    // An item exists here because every matter in the batch came from a report
                    // row; if a matter has several rows, only the first item receives the value.
                    var item = matterItems.First(x => x.MatterMatterId == matter.Id);
                    // For example, 1000 invoiced, 0 credit, 50 other, 0 radiation and 400 paid
                    // give a CAR of 650, which is added to CreditUsed; if a matter has several
                    // summary rows, CAR is overwritten each time while CreditUsed accumulates.
                    item.CAR = reportItem.Invoiced + reportItem.Credit + reportItem.Other + reportItem.Radiation - reportItem.Payment;
                    item.CreditUsed += item.CAR;

                }

            }

            data.AgingItems = matterItems;
            data.Intervals = intervals;
            // Totals are computed only once, after all batches have filled the items.
            data.ComputeSums();

            LoggerHelper.LogWatch(Log, watch, "TecAgingReport.FetchData() : {0}", Logger.Level.Diagnostic);

            return data;
        }

        /// <summary>
        /// A null matter gives an empty item. The credit limit is set only when the limit is in
        /// use, and a missing price limit becomes 0.
        /// </summary>
        private RpTecMatterAgingItem GetMatterAging(Matter m)
        {
            if(m == null)
            {
                return new RpTecMatterAgingItem();
            }
            var item = new RpTecMatterAgingItem(m);
            var creditLimitInfo = m.GetCreditLimitInfo();

            if (creditLimitInfo != null)
            {
                item.HasCreditLimit = creditLimitInfo.IsUsedCreditLimit();
                if (item.HasCreditLimit)
                    item.CreditLimit = creditLimitInfo.CreditPriceLimit ?? 0;
            }
            return item;
        }

        /// <summary>
        /// A count of 0 is returned whatever the data.
        /// </summary>
        public override long GetCount()
        {
            return 0;
        }

        public override string DataName
        {
            get
            {
                return "Tec";
            }
        }

        public Context UserContext { get; set; }
        private Logger m_logger;
        /// <summary>
        /// The logger is created on first access and reused afterwards.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("TecAgingReport");

                return m_logger;
            }
        }
    }
}
