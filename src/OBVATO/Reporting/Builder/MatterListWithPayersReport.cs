/*
 * Builds the matter list report with payers. It counts the matters that match the selected matter
 * IDs and info bureaus, then pages through them 1000 at a time. For each page it loads their
 * classifications, intervenors and metadata, and wraps each matter as an
 * RpMatterFullInfosWithPayers. Progress and cancellation are handled per matter. GetCount shares
 * the same criteria, so its count matches FetchData.
 */
using System.Linq;
using System.Collections.Generic;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.Types;
using OBVATO.Core.Filter;
using OBVATO.Core.Templates;
using OBVATO.Core.Types;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Reporting.Builder
{
	public class MatterListWithPayersReport : BaseReport, IReportBuilder
	{
		public MatterListWithPayersReport(Context context)
			: this(context, null)
		{

		}

		public MatterListWithPayersReport(Context context, IEnumerable<int> ids) : base(context)
		{
			if (ids != null)
				MatterIds = ids.ToArray();
			Title = JCReportingStrings.MatterListWithPayers;
			SubTitle = "";
		}

		public override int GetReportSystemId()
		{
			return Classes.ReportSystemIds.MatterListWithPayers;
		}

		public override ReportBuilderParams GetAvailableParams()
		{
			return base.GetAvailableParams() | ReportBuilderParams.MatterChoice;
		}

		public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
		{
			if (progress != null)
			{
				progress.Reset(JCReportingStrings.TxtGeneratingReport);
				// Reports one step, labelled with the template's name when one is set and
				// otherwise with the report title.
				progress.IncrementValue(null, TemplateRef != null && TemplateRef.Name != null ? TemplateRef.Name.Value :Title);
			}

	
			var mattersInfos = new List<RpMatterInfos>();
			var matters = new MatterCollection(Context);
			var criteria = GetCriteria();

			var count = matters.QueryCount(criteria);
			if (progress != null)
			{
				// The progress range is the total matter count, and the loop below advances it
				// once per wrapped matter.
				progress.Maximum = count;
				progress.Value = 0;
			}

			var allmatters = EnumerableHelper.Paginate(count, (offset, limit) =>
			{
				matters = new MatterCollection(Context);
				// Sorting by ID gives a fixed order, so successive offset/limit pages neither
				// repeat nor skip matters.
				matters.SortDescriptor.Add(MatterEntity.Root, StandardAttributes.ID);
				matters.Load(criteria, offset, limit);

				// Related data is attached bottom-up: definitions go to items and items to links
				// before the links reach the matters, so each matter gets complete
				// classifications.
				var links = matters.LoadRelatedClassifications();
				var items = links.LoadRelatedClassificationItems();
				var defs = items.LoadRelatedClassificationDefs();
				items.AssignClassificationDefs(defs);
				links.AssignClassificationItems(items);
				matters.AssignClassifications(links);

				// Intervenors receive only their classification links, without items or
				// definitions.
				var intervenors = matters.LoadRelatedIntervenors();
				links = intervenors.LoadRelatedClassifications();
				intervenors.AssignClassifications(links);
				matters.AssignIntervenors(intervenors);

				var mds = matters.LoadRelatedMetaDatas();
				matters.AssignMetaDatas(mds);

				return matters;
			}, 1000);

			foreach (var matter in allmatters)
			{
				mattersInfos.Add(new RpMatterFullInfosWithPayers(matter));
				if (progress != null)
				{
					progress.Value++;
				}

				// Cancellation is checked after each matter is added, so cancelling returns the
				// partial list instead of throwing.
				if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
					break;
			}

			return mattersInfos;
		
		}

		private ICriteria GetCriteria()
		{
			var info = new Criteria();
			// A null or empty array adds no condition; when both arrays are set, a matter must
			// match both.
			if (MatterIds != null && MatterIds.Length>0)
			{
				info.Add(new Criterion(MatterEntity.Root, StandardAttributes.ID, MatterIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
			}

			if (InfoBureauIds!=null && InfoBureauIds.Length > 0)
			{
				info.Add(new Criterion(MatterEntity.Root, MatterAttributes.InfoBureauId, InfoBureauIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
			}
			
			return info;
		}

		public override long GetCount()
		{
			var matters = new MatterCollection(Context);
			var criteria = GetCriteria();

			var count = matters.QueryCount(criteria);

			return count ;

		}

		public override string DataName
		{
			get
			{
				return  "Matters"; 
			}
		}
	}
}
