/*
 * Builds a per-matter TEC variation report and four grouped fee and outlay reports.
 * TecVariationReport resolves the matters the user may see and splits them with Partition. For
 * each batch it runs a series of queries: opening and closing TEC aging balances, recorded and
 * invoiced activity, provision activities, write-offs, and flat-rate or legal-aid credit entries.
 * Every query folds its amounts into one RpTecMatterVariation per matter id through GetVariation.
 * After all batches it derives each variation and returns the rows ordered by matter number. The
 * ARTecFeeOutlay classes cast TecDetailsReport.FetchData's result to a list of RpTecMatterDetails,
 * group it by price mode or by ERD or ERC actor, and call ComputeSums on the container.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Classes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Reports, per matter, how TEC fee and outlay moved over the chosen date range, from recorded
    /// work, provisions and write-off adjustments.
    /// </summary>
    public class TecVariationReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// The base report gets an unrestricted context, so every query below runs through Context.
        /// The caller's context is kept in UserContext and is used only for the allowed-matter
        /// criteria and the restrictions subtitle.
        /// </summary>
        public TecVariationReport(Context context)
                    : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
            // SubTitle starts empty so that FetchData fills it with the date range text.
            Title = "Variation des TECS";
            SubTitle = "";

            UserContext = context;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // Adds the matter choice and date range flags to whatever the base report already
            // offers.
            return base.GetAvailableParams() | ReportBuilderParams.MatterChoice | ReportBuilderParams.DateRange;
        }

        public override int GetReportSystemId()
        {
            return 277;
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName
        {
            get { return "Variation"; }
        }

        /// <summary>
        /// Gathers every figure into one shared dictionary keyed by matter id, so a matter seen by
        /// several queries or batches still yields a single row.
        /// </summary>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var qCriteria = new Criteria();

            var variations = new Dictionary<int, RpTecMatterVariation>();
            // This starting value is replaced by the resolved id list before it is used.
            var matters = MatterIds;

            // Starts from the matters the user context may see, then excludes the listed matter
            // type ids.
            var criteria = BTMatter.GetAllowedMatterIdsCriteria(IndexedDataEntity.Matter, StandardAttributes.Id, UserContext);
            criteria = BTMatter.BuildIndexedMatterExcludeTypeCriteria(criteria, Context, new int[] { 18, 23, 14, 22, 16, 17, 19 });

            // When the caller picked matters, their ids are joined onto the permission criteria,
            // so the result is the intersection of the two.
            if (this.MatterIds != null)
            {
                var mtc = new Criteria();
                AddMatterCriteria(mtc, IndexedDataEntity.Matter, StandardAttributes.Id);
                criteria = BTCriteria.JoinCriteria(criteria, mtc);
            }

            var mc = new IndexedMatterCollection(Context);
            // These ids, and not the caller's MatterIds, drive the batches below.
            matters = mc.GetIds(null, criteria).ToArray();

            // The date text is written only when SubTitle is still empty.
            if (string.IsNullOrEmpty(SubTitle))
                SubTitle = GetDatesString();

            if (this.MatterIds == null)
            {
                // With no matter chosen, the restriction text is put in front. Trim drops the
                // leading newline when that text is empty.
                SubTitle = (BTRpData.GetStatsRestrictionsSubTitle(this.UserContext) + Environment.NewLine + SubTitle).Trim();
            }

            // Kept so that it can be restored once the batch loop has replaced MatterIds.
            var callerMatterIds = this.MatterIds;
            foreach (var ms in matters.Partition(500))
            {
                // MatterIds is overwritten with each batch because AddMatterCriteria reads it.
                // The caller's filter is put back after the loop.
                this.MatterIds = ms.ToArray();

                // Get the start point
                if (Dates.Start != null)
                {
                    // The opening balance is the aging at the day before the start, so activity on
                    // the start date counts in the period. A start on the 10th gives a limit on
                    // the 9th.
                    var accbeg = new TECAgingReport(Context);
                    accbeg.LimitDate = Dates.Start.Value.AddDays(-1);
                    accbeg.ReportType = TECAgingReportType.Matter;

                    qCriteria = new Criteria();
                    AddMatterCriteria(qCriteria, IndexedDataEntity.Matter, StandardAttributes.Id);

                    accbeg.Load(qCriteria);

                    foreach (TECAgingReportItem itm in accbeg)
                    {
                        // Start values are assigned rather than added, so if a matter appeared
                        // twice the last item would win. With no start date, they keep
                        // RpTecMatterVariation's initial values.
                        var var = GetVariation(itm.MatterId, variations);

                        var.StartTecFee = itm.FeeTotal;
                        var.StartTecOutlay = itm.OutlayTotal;
                    }
                }

                // Get the end point
                var accend = new TECAgingReport(Context);
                // The closing balance is taken at the range end, with the same matter aging type
                // as the opening one.
                accend.LimitDate = Dates.End;
                accend.ReportType = TECAgingReportType.Matter;

                qCriteria = new Criteria();
                AddMatterCriteria(qCriteria, IndexedDataEntity.Matter, StandardAttributes.Id);

                accend.Load(qCriteria);

                foreach (TECAgingReportItem itm in accend)
                {
                    var var = GetVariation(itm.MatterId, variations);

                    var.EndTecFee = itm.FeeTotal;
                    var.EndTecOutlay = itm.OutlayTotal;
                }

                // Get the doubtful accounts
                var doubtfuls = BTActivityDefinition.GetCodeTypeDefinitionIds(8, Context);
                // These system ids are turned into definition ids, which select the provision
                // activities further down.
                var actids = new int[] { 16, 17, 18, 19 };
                var actcds = new ActivityDefinitionCollection(Context);
                var acccol = actcds.GetIds(null, new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId, actids, Criterion.Operators.In));

                // Get the recorded TEC in the period
                qCriteria = new Criteria();
                // Limits activity to TEC up to the range end; the date range on start time then
                // keeps only work recorded inside the period.
                qCriteria.Add(BTActivity.GetTECIndexedActitiyAdditionalCriteria(null, Dates.End, Context, false, true));
                AddMatterCriteria(qCriteria, IndexedDataEntity.Matter, StandardAttributes.Id);
                AddDateRangeCriteria(qCriteria, IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime);

                // This differs from the invoiced query below only in its second argument (false
                // here, true there) and its criteria. A null result simply adds nothing.
                var recorded = BTInvoicedActivity.GetInvoicedActivityReportList(InvoicedActivityViewType.Detailed, false, Context, null, null, null, qCriteria, null, 0, 0);
                if (recorded != null)
                {
                    foreach (InvoicedActivityReportItem itm in recorded)
                    {
                        var var = GetVariation(itm.MatterId, variations);

                        // Fixed and hourly billable fees are added together, with null counting as
                        // 0, and summed over all of the matter's activities.
                        var.RecordedFee += itm.FeeBillableFixed.GetValueOrDefault() + itm.FeeBillableHourly.GetValueOrDefault();
                        var.RecordedOutlay += itm.Outlay.GetValueOrDefault();
                    }
                }

                // Get the invoiced TEC in the period
                qCriteria = new Criteria();
                AddMatterCriteria(qCriteria, IndexedDataEntity.Matter, StandardAttributes.Id);
                // Invoiced amounts are chosen by the sub-ledger transaction date rather than by
                // the activity date.
                AddDateRangeCriteria(qCriteria, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date);

                var invoiced = BTInvoicedActivity.GetInvoicedActivityReportList(InvoicedActivityViewType.Detailed, true, Context, null, null, null, qCriteria, null, 0, 0);
                if (invoiced != null)
                {
                    foreach (InvoicedActivityReportItem itm in invoiced)
                    {
                        var var = GetVariation(itm.MatterId, variations);

                        var.InvoicedFee += itm.FeeBillableFixed.GetValueOrDefault() + itm.FeeBillableHourly.GetValueOrDefault();
                        var.InvoicedOutlay += itm.Outlay.GetValueOrDefault();
                    }
                }

                // Provision activities are filtered on the activity's own MatterId column, and
                // their Honoraires and Debours are summed into the InvoiceProv figures.
                if (acccol != null && acccol.Any())
                {
                    qCriteria = new Criteria();
                    AddMatterCriteria(qCriteria, IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId);
                    qCriteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, acccol.ToArray(), Criterion.Operators.In));
                    AddDateRangeCriteria(qCriteria, IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime);

                    var iactds = new IndexedActivityCollection(Context);
                    iactds.Load(qCriteria);

                    foreach (var iact in iactds)
                    {
                        var act = (IndexedActivity)iact;
                        var var = GetVariation(act.MatterId, variations);

                        var.InvoiceProvFee += act.Honoraires ?? 0;
                        var.InvoiceProvOutlay += act.Debours ?? 0;
                    }
                }

                // Get the write-offs
                if (doubtfuls != null && doubtfuls.Any())
                {
                    qCriteria = new Criteria();
                    AddMatterCriteria(qCriteria, IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId);
                    qCriteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, doubtfuls.ToArray(), Criterion.Operators.In));
                    AddDateRangeCriteria(qCriteria, IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime);

                    var iactds = new IndexedActivityCollection(Context);
                    iactds.Load(qCriteria);

                    // Write-offs are grouped by InvoiceId. Activities with no invoice form one
                    // group keyed null, and Create is then called with 0 for that group.
                    using (var groupA = iactds.OfType<IndexedActivity>().GroupBy(x => x.InvoiceId).GetEnumerator())
                    {
                        while (groupA.MoveNext())
                        {
                            // Group by invoice
                            var acts = groupA.Current;
                            var firstact = acts.First();

                            var iact = Singleton<SubLedgerTransactionCreator>.Instance.Create(firstact.InvoiceId ?? 0, Context);
                            // When no transaction is found or it is not flat rate, each activity's
                            // fee and outlay is added to the adjustments of the group's first
                            // matter.
                            if (iact == null || !PricingModeIds.IsFlatRate(iact.PricingModeSystemId.GetValueOrDefault()))
                            {
                                // Not a flat rate invoice, the write-offs are taken as adjustments
                                foreach (var act in acts)
                                {
                                    var var = GetVariation(firstact.MatterId, variations);

                                    var.AdjustFee += act.Honoraires ?? 0;
                                    var.AdjustOutlay += act.Debours ?? 0;
                                }
                            }
                            else
                            {
                                // Get previous accounting for this flat rate invoice
                                var iacts = new IndexedActivityCollection(Context);
                                // Loads every activity attached to the flat-rate invoice,
                                // including the ones in this group.
                                iacts.Load(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, iact.Id));

                                // Between current TEC and previously invoiced for lumpsum invoice compute
                                var varf = GetVariation(firstact.MatterId, variations);
                                // Adds this group's fees minus the fees of the invoice's other
                                // activities. With 300 in the group and 1,000 in other activities,
                                // AdjustFee changes by 300 - 1,000 = -700.
                                varf.AdjustFee += acts.Sum(x => x.Honoraires ?? 0) - iacts.OfType<IndexedActivity>().Where(x => !acts.Any(y => y.Id == x.Id)).Sum(x => x.Honoraires ?? 0);

                                //Outlay recorded for reference purpose
                                foreach (var act in acts)
                                {
                                    var vark = GetVariation(firstact.MatterId, variations);
                                    // Outlays of flat-rate write-offs are added as they are, with
                                    // no netting against the invoice.
                                    vark.AdjustOutlay += act.Debours ?? 0;
                                }
                            }
                        }
                    }

                    // Get  the credit entries to removed fee expense layout so that they are not considered as write-offs
                    // Write-off don't prevail for credit entry layout, entry layout prevail
                    qCriteria = new Criteria();
                    // Flat-rate and legal-aid credits dated in the range are loaded. This runs
                    // only when write-off definitions exist, because it sits inside that branch.
                    AddMatterCriteria(qCriteria, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);
                    AddDateRangeCriteria(qCriteria, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate);
                    qCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, SubLedgerTransactionType.Credit));
                    qCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.PricingModeSystemId, new int[] { PricingModeIds.FlatRate, PricingModeIds.LegalAid }, Criterion.Operators.In));

                    var iscreds = new SubLedgerTransactionCollection(this.Context);
                    iscreds.Load(qCriteria);

                    foreach (var iscred in iscreds)
                    {
                        var var = GetVariation(iscred.MatterId, variations);

                        // Find out expense layout in that invoice
                        var iacts = new IndexedActivityCollection(Context);
                        // Loads the activities linked to this credit by their ids.
                        iacts.Load(new Criterion(IndexedDataEntity.Activity, StandardAttributes.Id, iscred.InvoicedActivities.Select(x => x.Id).ToArray(), Criterion.Operators.In));

                        // Remove those layouts
                        var.AdjustFee -= iacts.OfType<IndexedActivity>().Sum(x => x.Honoraires ?? 0);
                        // Their fees and outlays are taken out of the adjustments. A credit
                        // linking 200 fee and 50 outlay lowers AdjustFee by 200 and AdjustOutlay
                        // by 50.
                        var.AdjustOutlay -= iacts.OfType<IndexedActivity>().Sum(x => x.Debours ?? 0);
                    }
                }
            }

            // Restores the caller's filter that the batches replaced.
            this.MatterIds = callerMatterIds;

            foreach (var var in variations.Values)
            {
                // Variation is recorded plus provision plus adjustment, so 1,000 + 200 + (-700)
                // gives 500.
                var.VariationFee = var.RecordedFee + var.InvoiceProvFee + var.AdjustFee;
                var.VariationOutlay = var.RecordedOutlay + var.InvoiceProvOutlay + var.AdjustOutlay;
            }



            // OrderBy is deferred, so the sort runs only when the caller enumerates the result.
            var r = variations.Values.OrderBy(x => x.MatterMatterNumber);
            return r;
        }

        /// <summary>
        /// The caller's own context, kept apart from the unrestricted Context that the base report
        /// holds.
        /// </summary>
        public Context UserContext { get; set; }

        #region private method

        /// <summary>
        /// Creates and stores a row the first time a matter id is seen. Later calls return that
        /// same instance, so the += updates accumulate on it.
        /// </summary>
        private RpTecMatterVariation GetVariation(int matterId, Dictionary<int, RpTecMatterVariation> data)
        {
            if (!data.ContainsKey(matterId))
            {
                var r = new RpTecMatterVariation(matterId, Context);

                data[matterId] = r;
            }

            return data[matterId];
        }
        #endregion private method
    }
    

    /// <summary>
    /// Regroups the base matter detail rows by pricing mode.
    /// </summary>
    public class ARTecFeeOutlayByPriceModeMatterReport : TecDetailsReport, IReportBuilder
    {
        public ARTecFeeOutlayByPriceModeMatterReport(Context context)
            : base(context)
        {

        }

        public override int GetReportSystemId() { return 1034; }

        public override int GetParentSystemId() { return 1027; }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The base result is cast with as to a list of RpTecMatterDetails, and each grouping
            // below relies on that type.
            var matters = base.FetchData(progress, cancellationToken) as List<RpTecMatterDetails>;
            var result = new RpTecFeeOutlayPriceModes();
            result.PriceModes = new List<RpTecPriceModeMatterDetails>();

            // Rows are sorted by price mode name before grouping by system id. GroupBy keeps the
            // order in which keys first appear, so groups come out in name order.
            foreach (var grp in matters.OrderBy(x => x.MatterPriceMode).GroupBy(x => x.MatterPriceModeSystemId))
            {
                var mds = new RpTecPriceModeMatterDetails(grp);
                result.PriceModes.Add(mds);
            }
            
            // Totals are computed only after every group has been added.
            result.ComputeSums();

            return result;
        }
    }


    /// <summary>
    /// Groups matter rows by ERD actor, wrapping each group in RpTecActorMatterDetails.
    /// </summary>
    public class ARTecFeeOutlayByERDMatterReport : TecDetailsReport, IReportBuilder
    {
        public ARTecFeeOutlayByERDMatterReport(Context context)
            : base(context)
        {

        }

        public override int GetReportSystemId() { return 1033; }

        public override int GetParentSystemId() { return 1027; }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var matters = base.FetchData(progress, cancellationToken) as List<RpTecMatterDetails>;
            var result = new RpTecFeeOutlayActors();
            result.Actors = new List<RpTecActorDetails>();

            foreach (var grp in matters.OrderBy(x => x.MatterERDName).GroupBy(x => x.MatterERDId))
            {
                var mds = new RpTecActorMatterDetails(grp);

                // A group always has at least one row, so the actor id and name are read from its
                // first row.
                var frm = grp.FirstOrDefault();
                mds.ActorId = frm.MatterERDId;
                mds.ActorName = frm.MatterERDName;

                result.Actors.Add(mds);
            }
            result.ComputeSums();

            return result;
        }
    }

    /// <summary>
    /// Same as the ERD matter report, but it sorts and groups by the ERC actor.
    /// </summary>
    public class ARTecFeeOutlayByERCMatterReport : TecDetailsReport, IReportBuilder
    {
        public ARTecFeeOutlayByERCMatterReport(Context context)
            : base(context)
        {

        }

        public override int GetReportSystemId() { return 1031; }

        public override int GetParentSystemId() { return 1027; }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var matters = base.FetchData(progress, cancellationToken) as List<RpTecMatterDetails>;
            var result = new RpTecFeeOutlayActors();
            result.Actors = new List<RpTecActorDetails>();

            foreach (var grp in matters.OrderBy(x => x.MatterERCName).GroupBy(x => x.MatterERCId))
            {
                var mds = new RpTecActorMatterDetails(grp);

                // Actor fields come from the group's first row, in the same way as in the ERD
                // report.
                var frm = grp.FirstOrDefault();
                mds.ActorId = frm.MatterERCId;
                mds.ActorName = frm.MatterERCName;

                result.Actors.Add(mds);
            }
            result.ComputeSums();

            return result;
        }
    }

    /// <summary>
    /// Groups by ERD actor like the matter version, but each group is wrapped in RpTecActorDetails
    /// instead.
    /// </summary>
    public class ARTecFeeOutlayByERDReport : TecDetailsReport, IReportBuilder
    {
        public ARTecFeeOutlayByERDReport(Context context)
            : base(context)
        {

        }

        public override int GetReportSystemId() { return 1030; }

        public override int GetParentSystemId() { return 1027; }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var matters = base.FetchData(progress, cancellationToken) as List<RpTecMatterDetails>;
            var result = new RpTecFeeOutlayActors();
            result.Actors = new List<RpTecActorDetails>();

            foreach (var grp in matters.OrderBy(x => x.MatterERDName).GroupBy(x => x.MatterERDId))
            {
                var mds = new RpTecActorDetails(grp);

                // The id and name come from the first row of the group.
                var frm = grp.FirstOrDefault();
                mds.ActorId = frm.MatterERDId;
                mds.ActorName = frm.MatterERDName;

                result.Actors.Add(mds);
            }
            result.ComputeSums();

            return result;
        }
    }

    /// <summary>
    /// The ERC counterpart of the report above, also wrapping each group in RpTecActorDetails.
    /// </summary>
    public class ARTecFeeOutlayByERCReport : TecDetailsReport, IReportBuilder
    {
        public ARTecFeeOutlayByERCReport(Context context)
            : base(context)
        {

        }

        public override int GetReportSystemId() { return 1029; }

        public override int GetParentSystemId() { return 1027; }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var matters = base.FetchData(progress, cancellationToken) as List<RpTecMatterDetails>;
            var result = new RpTecFeeOutlayActors();
            result.Actors = new List<RpTecActorDetails>();

            foreach (var grp in matters.OrderBy(x => x.MatterERCName).GroupBy(x => x.MatterERCId))
            {
                var mds = new RpTecActorDetails(grp);

                var frm = grp.FirstOrDefault();
                mds.ActorId = frm.MatterERCId;
                mds.ActorName = frm.MatterERCName;

                result.Actors.Add(mds);
            }
            // Totals are computed once, after all actor groups are in the list.
            result.ComputeSums();

            return result;
        }
    }
}
