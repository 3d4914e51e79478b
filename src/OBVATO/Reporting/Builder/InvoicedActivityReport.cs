/*
 * Lists invoiced activities in detail for the period and chosen matters, in the language of the
 * current office's actor when it has one. FetchData prepends the dates and the statistics
 * restrictions to SubTitle. It builds PresetCriteria only when none is set, and maps each row from
 * BTInvoicedActivity to an RpInvoicedActivity.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
	public class InvoicedActivityReport : BaseReport, IReportBuilder
	{
		public InvoicedActivityReport(Context context) : base(context)
		{
			var infoBureau = context.GetCurrentInfoBureau();
			if (infoBureau != null &&
				infoBureau.ActorRef !=null &&
				infoBureau.ActorRef.Language != null)
				LanguageCode = infoBureau.ActorRef.Language.Code.ToLower();
		}

		public override int GetReportSystemId()
		{
			return 237;
		}

		public override ReportBuilderParams GetAvailableParams()
		{
			return base.GetAvailableParams() | ReportBuilderParams.MatterChoice;
		}

		public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = default(CancellationToken?))
		{
			List<RpInvoicedActivity> result = new List<RpInvoicedActivity>();
			string datesString = this.GetDatesString();
			if (!string.IsNullOrEmpty(datesString))
			{
				// SubTitle is extended rather than replaced, so each call adds the dates and
				// restrictions again. Trim removes the line breaks left when a part is empty.
				this.SubTitle = datesString + Environment.NewLine + this.SubTitle;
			}
			this.SubTitle = (BTRpData.GetStatsRestrictionsSubTitle(Context) + Environment.NewLine + this.SubTitle).Trim();
			// A PresetCriteria already set is used as is and kept afterwards, so later calls
			// ignore changes to Dates and MatterIds.
			if (this.PresetCriteria == null)
			{
				var c = new Criteria();
				c.AddDateRangeCriteria(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, this.Dates);
				if (this.MatterIds != null && this.MatterIds.Any())
				{
					this.AddMatterCriteria(c, IndexedDataEntity.Matter, StandardAttributes.Id);
					this.PresetCriteria = c;
				}
				else
				{
					// Without chosen matters, the listed matter types are excluded through
					// BuildIndexedMatterExcludeTypeCriteria instead of filtering by matter.
					this.PresetCriteria = OBVATO.Core.BusinessTools.BTMatter.BuildIndexedMatterExcludeTypeCriteria(c, this.Context, new int[]
					{
						14,
						23,
						18
					});
				}
			}
			OBVATO.Core.DataObjects.InvoicedActivityReport invoicedActivity = BTInvoicedActivity.GetInvoicedActivityReportList(InvoicedActivityViewType.Detailed, true, Context, null, null, null, this.PresetCriteria, null, 0, 0);
			result = (from x in invoicedActivity
				select new RpInvoicedActivity(x)).ToList<RpInvoicedActivity>();
			return result;
		}

		public override long GetCount()
		{
			return 0L;
		}

		public override string DataName
		{
			get
			{
				return "Activities";
			}
		}
		public int[] ObjectIds { get; set; }
		public ICriteria PresetCriteria { get; set; }
	}
}
