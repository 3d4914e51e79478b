/*
 * Builds the external mandate list report. FetchData turns the optional matter selection and date
 * range into filter criteria and queries the matching mandate IDs. It then reloads the mandates in
 * chunks of 500 IDs and wraps each one as an RpExternalMandate. The date filter keeps mandates
 * whose validity period overlaps the range, and a missing validity start or end counts as open.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.Types;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting.Builder
{
	public class ExternalMandateListReport : BaseReport, IReportBuilder
	{
		public ExternalMandateListReport(Context context)
			: this(context, null)
		{

		}

		public ExternalMandateListReport(Context context, IEnumerable<int> ids) : base(context)
		{
			// MatterIds is set only when IDs are given; with null it is left as it was.
			if (ids != null)
				MatterIds = ids.ToArray();
			Title = "Liste des mandats externes";
			SubTitle = "";
		}

		public override int GetReportSystemId()
		{
			return Classes.ReportSystemIds.ExternalMandateList;
		}

		public override ReportBuilderParams GetAvailableParams()
		{
			return base.GetAvailableParams() | ReportBuilderParams.MatterChoice;
		}

		public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
		{
			var mandates = new List<RpExternalMandate>();

			// A missing end defaults to the current time and is written back into Dates, so the
			// subtitle built next shows that value.
			Dates.End = Dates.End ?? DateTime.Now;
			SubTitle = GetDatesString();

			var matterCriteria = new Criteria();
			var startCriteria = new Criteria();
			var endCriteria = new Criteria();

			if (MatterIds != null && MatterIds.Length>0)
			{
				matterCriteria.Add(new Criterion(MatterEntity.ExternalMandate, ExternalMandateAttributes.MatterId, MatterIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
			}
			if (Dates.Start.HasValue)
			{
				// This keeps mandates that did not end before the start: either they have no
				// validity end, or (linked with Or) their end is on or after Dates.Start.
				startCriteria.Add(new Criterion(MatterEntity.ExternalMandate, LifetimeAttributes.ValidityEnd, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
				startCriteria.Add(new Criterion(MatterEntity.ExternalMandate, LifetimeAttributes.ValidityEnd, Dates.Start.Value, Criterion.Operators.GreatherOrEqual), Criteria.LogicalOperartors.Or);
			}
			if (Dates.End.HasValue)
			{
				// This keeps mandates that began by the end: either their start is strictly before
				// End plus one day, or they have no start. When End is at midnight, a mandate
				// starting at any hour of that day still matches.
				endCriteria.Add(new Criterion(MatterEntity.ExternalMandate, LifetimeAttributes.ValidityStart, Dates.End.Value.AddDays(1) , Criterion.Operators.LowerThan ), Criteria.LogicalOperartors.And);
				endCriteria.Add(new Criterion(MatterEntity.ExternalMandate, LifetimeAttributes.ValidityStart, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);
			}

			var criteria = BTCriteria.JoinCriteria(matterCriteria, startCriteria, endCriteria);
			var list = new ExternalMandateCollection(Context);
			var ids = list.GetIds(null, criteria ,true) ;

			//travail en tranches de 500 pour conserver les performances
			foreach (var lst in ids.Partition(500))
			{
				// The earlier filters are replaced, because every ID in a chunk already passed
				// them; the ID In clause alone is enough to reload the full records.
				matterCriteria = new Criteria();
				matterCriteria.Add(new Criterion(MatterEntity.ExternalMandate, StandardAttributes.ID, lst.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
				list = new ExternalMandateCollection(Context);
				list.Load(matterCriteria);

				foreach (var mandate in list)
				{
					mandates.Add(new RpExternalMandate(mandate));
				}
			}
			
			return mandates;
		}

		public override long GetCount()
		{
				
			return 0 ;

		}

		public override string DataName
		{
			get
			{
				return  "Mandates"; 
			}
		}
	}
}
