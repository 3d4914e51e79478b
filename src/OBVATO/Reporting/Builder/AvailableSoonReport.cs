/*
 * Implements the report builder with fixed values: system id 0, no selectable parameters, a count
 * of zero, and the data name "Data". FetchData ignores progress and cancellation and returns null
 * instead of a list.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Utilities.Helpers;
using System.Threading;
namespace OBVATO.Reporting.Builder
{
    public class AvailableSoonReport : BaseReport, IReportBuilder
    {
        public AvailableSoonReport(Context context) : base(context)
        {

        }
        public override int GetReportSystemId()
        {
            return 0;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // None means the caller is offered no parameters for this report.
            return ReportBuilderParams.None;
        }
        public override object FetchData(Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            
            // The data is null, not an empty list, so callers must handle null.
            return null;
        }

        public override long GetCount()
        {
            long count = 0;
            return count;
        }

        public override string DataName
        {
            get { return "Data"; }
        }
    }
}
