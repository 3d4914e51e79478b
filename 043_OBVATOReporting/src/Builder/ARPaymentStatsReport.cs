using System.Collections.Generic;
using System.Linq;

using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.BusinessTools.PersonnelTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;

namespace OBVATO.Reporting.Builder
{
	public class ARPaymentStatsReport : BaseReport, IReportBuilder
	{
		#region Constructor

		public ARPaymentStatsReport(Core.DataObjects.Context context) : this(context, null as DateRange)
		{

		}

		public ARPaymentStatsReport(Core.DataObjects.Context context, DateRange range)
			: base(context)
		{
			Dates = range;
			Title = "Répartition des encaissements";
			SubTitle = "";
		}

		#endregion

	#region Public Methods
		public override int GetReportSystemId()
		{
			return 231;
		}

		public override ReportBuilderParams GetAvailableParams()
		{
			return base.GetAvailableParams() | ReportBuilderParams.WithDateRange | ReportBuilderParams.WithDiagram | ReportBuilderParams.WithSingleActor | ReportBuilderParams.WithSummary;
		}

		public override long GetCount()
		{
			return 0;
		}

		public override string DataName
		{
			get { return "Stats"; }
		}

		#endregion

		/// <summary>
		/// Explicitly selected actors take precedence over the user's restriction. Null is returned
		/// only when none are selected and the restriction level is None.
		/// </summary>
		public HashSet<int> GetActorIds()
	{
		if (ActorIds != null && ActorIds.Any())
		{
			// A new set, so callers can change the result without altering ActorIds.
			return new HashSet<int>(ActorIds);
		}

		var restriction = Context.GetCurrentRestrictionStats();
		switch (restriction)
		{
			case RestrictionLevel.None:
				break;
			default:
				// Any level other than None limits results to the actors that restriction permits.
				return new HashSet<int>(PermissionManager.Instance.GetActorIdsFromRestriction(restriction, Context));
		}

		return null;
	}
}
}
