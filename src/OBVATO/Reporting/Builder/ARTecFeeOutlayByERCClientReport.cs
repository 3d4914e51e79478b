/*
 * Builds the fee-and-outlay summary per matter ERC from the per-matter details that
 * TecDetailsReport returns. Matters are sorted by ERC name, grouped by ERC id, and each group is
 * wrapped in an RpTecActorClientDetails. Totals are computed once every actor has been added.
 */
using System.Linq;
using OBVATO.Core.Types;
using OBVATO.Core.DataObjects;
using Stimulsoft.Report.Wpf;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.DocGenerator.BusinessTools.Services;
using System.Collections.Generic;

namespace OBVATO.Reporting.Builder
{
    public class ARTecFeeOutlayByERCClientReport : TecDetailsReport, IReportBuilder
	{

        public ARTecFeeOutlayByERCClientReport(Context context) : base(context)
		{
		}

		public override int GetReportSystemId()
		{
			return 1032;
		}

		public override int GetParentSystemId()
		{
			return 1027;
		}

        public override object FetchData(IJCProgress progress = null,System.Threading.CancellationToken? cancellationToken = null)
        {
            var matters = base.FetchData(progress,cancellationToken) as List<RpTecMatterDetails>;

            var data = new RpTecFeeOutlayActors();

            data.Actors = new List<RpTecActorDetails>();

            foreach (var group in matters.OrderBy(x => x.MatterERCName).GroupBy(x => x.MatterERCId))
            {
                var erc = new RpTecActorClientDetails(group);
                // Groups are never empty, so FirstOrDefault always yields a matter here.
                var firstMatter = group.FirstOrDefault();
                erc.ActorId = firstMatter.MatterERCId;
                erc.ActorName = firstMatter.MatterERCName;
                data.Actors.Add(erc);
            }

            // This runs after the loop so that the sums see the complete actor list.
            data.ComputeSums();

            return data;
        }
    }
}
