using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.DocGenerator.BusinessTools;
using System.Threading;
using OBVATO.Reporting.Data;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Report builder for AR Aging for Third Parties
    /// </summary>
    public class ARTecAgingByMatterReport : TecAgingReport, IReportBuilder
    {
        /// <summary>
        /// initializes a new instance of ARTecAgingByMatterReport class
        /// </summary>
        /// <param name="context">user context</param>
        public ARTecAgingByMatterReport(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// Get the object template id used in the JCore.ReportTemplate table
        /// </summary>
        /// <returns>the object template id</returns>
        public override int GetReportSystemId()
        {
            return 1035; // RpTecMatterAging.ObjectTemplateId;
        }

        /// <summary>
        /// Report and parent ids are the same, since this report uses the matter aging data
        /// directly without regrouping.
        /// </summary>
        public override int GetParentSystemId()
        {
            return 1035; // RpTecMatterAging.ObjectTemplateId;
        }
        /// <summary>
        /// Create data
        /// </summary>
        /// <returns>report data</returns>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The cast relies on the base builder returning an RpTecMatterAging; any other type
            // yields null and ComputeSums throws.
            RpTecMatterAging aging = base.FetchData(progress, cancellationToken) as RpTecMatterAging;
            // The data is already per matter, so only the totals are computed before it is
            // returned.
            aging.ComputeSums();
            return aging;
        }
    }
}
