/*
 * Matter-level variant of the recorded financial activity report that reuses the base report's
 * query. It overrides CreateData so that each activity row is built as an
 * RpMatterRecordedActivity. FetchData then wraps those rows in an RpMatterActivies object.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class ARMatterRecordedActivityReport : ARRecordedFinancialActivityReport
    {
        public ARMatterRecordedActivityReport(OBVATO.Core.DataObjects.Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return 257;
        }

        public override int GetReportViewSystemId(int viewType)
        {
            return 3;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = default(CancellationToken?))
        {
            var retDta = new RpMatterActivies();

            // This relies on the base FetchData returning a List<RpInvoicedActivity>; OfType keeps
            // only the rows produced by the CreateData override below.
            retDta.Activities = (base.FetchData(progress, null) as List<RpInvoicedActivity>).OfType<RpMatterRecordedActivity>().ToList();

            return retDta;
        }

        protected override RpInvoicedActivity CreateData(InvoicedActivityReportItem activity)
        {
            return new RpMatterRecordedActivity(activity);
        }

        public override string DataName => "Matter";
    }
}
