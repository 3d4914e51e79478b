/*
 * Loads invoice sub-ledger transactions and returns one RpInvoicePayerByMatter per matter. A
 * matter selection set through SetReportParams narrows the query, as does an explicit list of
 * transaction ids in ObjectIds. When ObjectIds is not set, the report's date range applies
 * instead. FetchData also builds the subtitle from the statistics restrictions and the date text.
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
	public class MatterByInvoicePayerReport : BaseReport, IReportBuilder
    {
		public MatterByInvoicePayerReport(Context context) : base(context)
        {
			Title = "Dossiers par factures";
			SubTitle = "";
		}

		public override int GetReportSystemId()
        {
			return 285;
		}
        public override ReportBuilderParams GetAvailableParams()
        {
			// Adds matter choice to whatever parameters the base report offers.
			return base.GetAvailableParams() | ReportBuilderParams.MatterChoice;
        }
		public override ReportParams GetReportParams(Context context)
		{
			var reportParams = base.GetReportParams(context);

			// A null or empty matter list leaves the base parameters untouched.
			if (MatterIds != null && MatterIds.Any())
			{
				reportParams.MatterIds = MatterIds;
			}
			return reportParams;
		}

		public override void SetReportParams(ReportParams reportParams)
		{
			base.SetReportParams(reportParams);

			// An empty incoming list does not clear a selection made earlier.
			if (reportParams.MatterIds != null && reportParams.MatterIds.Any())
			{
				this.MatterIds = reportParams.MatterIds;
			}
		}
		public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
		{
            if (string.IsNullOrEmpty(SubTitle))
				SubTitle = GetDatesString();

			// Trim drops the line break when the restrictions text is empty, so the subtitle does
			// not start with a blank line.
			SubTitle = (BusinessTools.BTRpData.GetStatsRestrictionsSubTitle(this.Context) + Environment.NewLine + SubTitle).Trim();

            var result = new List<RpInvoicePayerByMatter>();

            var criteria = new Criteria();

			// Only transactions of type system id 1 are loaded.
			var invSystemIds = new[] { 1 };

			criteria.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, invSystemIds, Criterion.Operators.In));

			if (MatterIds != null)
            {
				criteria.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.MatterId, MatterIds, Criterion.Operators.In));
            }

			// Explicit transaction ids replace the date range rather than being combined with it.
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

            // Groups follow the order in which each matter first appears in the loaded collection,
            // and each one wraps that matter's transactions.
            foreach (var sltByMatterGroup in coll.GroupBy(x => x.CastTo<IndexedSubLedgerTransaction>().MatterId))
            {
				result.Add(new RpInvoicePayerByMatter(sltByMatterGroup.Select(x => x.CastTo<IndexedSubLedgerTransaction>()).ToList(),this.Context));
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
