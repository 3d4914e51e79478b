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
    /// Report builder for AR Detail of Matter
    /// </summary>
    public class ARTecDetailByEmployeeMatterReport : ARTecActivityDetailReport, IReportBuilder
    {
        /// <summary>
        /// initializes a new instance of ARTecDetailByEmployeeMatterReport class
        /// </summary>
        /// <param name="context">user context</param>
        public ARTecDetailByEmployeeMatterReport(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// Get the object template id used in the JCore.ReportTemplate table
        /// </summary>
        /// <returns>the object template id</returns>
        public override int GetReportSystemId()
        {
            return 1047; // RpTecDetailActorsMatters.ObjectTemplateId;
        }

        /// <summary>
        /// The parent id is the matter activities template, whose data is regrouped here per actor.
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
            RpTecDetailActorsMatters ret = new RpTecDetailActorsMatters();
            // Activities are sorted by full name and grouped by actor id, so actors are listed by
            // name; two actors sharing a name stay separate.
            foreach (var group in activities.Activities.OrderBy(x=>x.ActorFullName).GroupBy(x=>x.ActorId))
            {
                // Each group is non-empty, so First is safe; id and name are taken from that
                // activity.
                var first = group.First();
                var actiity = new RpTecDetailActorMatters(group);
                actiity.ActorId = first.ActorId;
                actiity.ActorName = first.ActorFullName;
                ret.Actors.Add(actiity);
            }
            return ret;
        }
    }
}
