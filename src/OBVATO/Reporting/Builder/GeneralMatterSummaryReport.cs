/*
 * Produces the general matter summary report. The class extends MatterSummaryReport, reports
 * system id 47, and its FetchData wraps the matter from GetMatter in a new RpGeneralMatterSummary,
 * returned as a plain object.
 */
using System.Threading;
using Newtonsoft.Json;
using OBVATO.Business.Model;
using OBVATO.Classes.DTO;
using OBVATO.Utilities;
using OBVATO.Utilities.Serialization;
using OBVATO.Core.Tools;
using OBVATO.Core.Types;
using OBVATO.Core.Conflict.Helper;
using OBVATO.Core.DataObjects;

namespace OBVATO.Reporting.Builder
{
    public class GeneralMatterSummaryReport : MatterSummaryReport, IReportBuilder
    {
        #region constructor
        /// <summary>
        /// Chains to the two-argument constructor with a null MatterModel, so the base class gets
        /// no model.
        /// </summary>
        public GeneralMatterSummaryReport(Context context) : this(context, null)
        { }
        public GeneralMatterSummaryReport(Context context, MatterModel model) : base(context, model)
        { }
        #endregion

        public override int GetReportSystemId()
        {
            return 47;
        }
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var s = default(RpGeneralMatterSummary);
            // Each call builds a new summary from whatever GetMatter returns at that moment.
            s = new RpGeneralMatterSummary(GetMatter());
            return s;
        }
    }
}
