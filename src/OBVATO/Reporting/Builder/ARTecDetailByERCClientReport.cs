using System.Linq;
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
    /// Report builder for AR Detail of Business Client
    /// </summary>
    public class ARTecDetailByERCClientReport : ARTecActivityDetailReport, IReportBuilder
    {
        /// <summary>
        /// initializes a new instance of ARTecDetailByERCClientReport class
        /// </summary>
        /// <param name="context">user context</param>
        public ARTecDetailByERCClientReport(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// Get the object template id used in the JCore.ReportTemplate table
        /// </summary>
        /// <returns>the object template id</returns>
        public override int GetReportSystemId()
        {
            return 1048; // RpTecDetailActorsClients.ObjectTemplateId;
        }

        /// <summary>
        /// The parent id is the matter activities template, whose data is regrouped here per ERC.
        /// </summary>
        public override int GetParentSystemId()
        {
            return 1041; // RpMatterActivies.ObjectTemplateId;
        }

        public override string DataName
        {
            get { return "Data"; }
        }

        /// <summary>
        /// Create data
        /// </summary>
        /// <returns>report data</returns>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The cast relies on the base builder returning an RpMatterActivies; any other type
            // yields null and the loop throws.
            RpMatterActivies activities = base.FetchData(progress, cancellationToken) as RpMatterActivies;
            RpTecDetailActorsClients ret = new RpTecDetailActorsClients();
            // Activities are grouped by the matter's ERC id and ordered by ERC name; the ERC
            // becomes the main actor of each group.
            foreach (var group in activities.Activities.OrderBy(x=>x.MatterERCName).GroupBy(x=>x.MatterERCId))
            {
                // Each group is non-empty, so First is safe; the ERC id and name come from that
                // activity.
                var first = group.First();
                var actiity = new RpTecDetailActorClients(group);
                actiity.ActorId = first.MatterERCId;
                actiity.ActorName = first.MatterERCName;
                ret.MainActors.Add(actiity);
            }
            return ret;
        }
    }
}
