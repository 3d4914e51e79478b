/*
 * Builds the payer-by-matter report by loading the same invoice transactions as the report it
 * names as parent, 285, and grouping them by matter. It then pivots the result so that each payer
 * gets one RpMatterInvoiceByPayer. Matter selection and explicit transaction ids narrow the query
 * as in that report, and the subtitle is built the same way before loading.
 */
using System.Linq;
using OBVATO.Core.Types;
using OBVATO.Core.DataObjects;
using Stimulsoft.Report.Wpf;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;
using System;

namespace OBVATO.Reporting.Builder
{
    public class PayerByMatterInvoiceReport : BaseReport, IReportBuilder
    {
        public PayerByMatterInvoiceReport(Context context) : base(context)
        {
            Title = "Payeurs par dossier";
            SubTitle = "";
        }

        public override int GetReportSystemId()
        {
            return 286;
        }
        public override int GetParentSystemId()
        {
            return 285;
        }
        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams() | ReportBuilderParams.MatterChoice;
        }
        public override ReportParams GetReportParams(Context context)
        {
            var reportParams = base.GetReportParams(context);

            // Only a non-empty matter list is written out, so empty selections are not saved into
            // the parameters.
            if (MatterIds != null && MatterIds.Any())
            {
                reportParams.MatterIds = MatterIds;
            }
            return reportParams;
        }

        public override void SetReportParams(ReportParams reportParams)
        {
            base.SetReportParams(reportParams);

            // A null or empty list keeps any MatterIds already set.
            if (reportParams.MatterIds != null && reportParams.MatterIds.Any())
            {
                this.MatterIds = reportParams.MatterIds;
            }
        }
        public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            if (string.IsNullOrEmpty(SubTitle))
                SubTitle = GetDatesString();

            SubTitle = (BusinessTools.BTRpData.GetStatsRestrictionsSubTitle(this.Context) + Environment.NewLine + SubTitle).Trim();

            var sltByMatter = new List<RpInvoicePayerByMatter>();

            var criteria = new Criteria();

            var invSystemIds = new[] { 1 };

            criteria.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, invSystemIds, Criterion.Operators.In));

            if (MatterIds != null)
            {
                criteria.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId, MatterIds, Criterion.Operators.In));
            }

            // When ObjectIds is set, the date range is skipped and the query is limited to those
            // transaction ids.
            if (ObjectIds != null)
            {
                criteria.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, ObjectIds.ToArray(), Criterion.Operators.In));
            }
            else
            {
                AddDateRangeCriteria(criteria, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date);
            }

            if (criteria.IsEmpty)
                criteria = new Criteria();

            IndexedSubLedgerTransactionCollection coll = new IndexedSubLedgerTransactionCollection(this.Context);
            coll.Load(criteria);

            // Each group becomes one RpInvoicePayerByMatter that holds that matter's transactions
            // in load order.
            foreach (var sltByMatterGroup in coll.GroupBy(x => x.CastTo<IndexedSubLedgerTransaction>().MatterId))
            {
                sltByMatter.Add(new RpInvoicePayerByMatter(sltByMatterGroup.Select(x => x.CastTo<IndexedSubLedgerTransaction>()).ToList(), this.Context));
            }

            var result = new List<RpMatterInvoiceByPayer>();


            // Walks every matter, invoice and payer: a payer seen for the first time gets a new
            // entry, and later sightings update it. For example, matter A's invoice 1 paid by P
            // and Q, then matter B's invoice 2 paid by P, gives two entries. P is built from A/1
            // and updated with B/2, and Q is built from A/1.
            foreach (var matter in sltByMatter)
            {
                foreach (var inv in matter.Invoices)
                {
                    foreach (var payer in inv.Payers)
                    {
                        // Payers are matched by ActorId with a linear search over the entries
                        // built so far, so the entries keep the order in which payers were first
                        // met.
                        var invByPayer = result.FirstOrDefault(x => x.Payer.ActorId == payer.ActorId);
                        if (invByPayer != null)
                        {
                            invByPayer.UpdateByInvoice(matter.Matter,inv);
                        }
                        else
                        {
                            result.Add(new RpMatterInvoiceByPayer(payer,matter.Matter,inv));
                        }
                    }
                }

            }

            return result;
        }

        public override long GetCount()
        {
            return 0;
        }
        public override string DataName { get => "Data"; }

        public int[] ObjectIds { get; set; }
        public int[] MatterIds { get; set; }
    }
}
