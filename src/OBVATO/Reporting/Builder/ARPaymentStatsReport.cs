using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;

using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.BusinessTools.PersonnelTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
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
			return base.GetAvailableParams() | ReportBuilderParams.DateRange | ReportBuilderParams.EmployeeChoice;
		}

		/// <summary>
		/// The client payments of the period, for the chosen matters: one row for each invoice a
		/// payment is applied to, split between the employees of the invoice's distribution in
		/// proportion to their share (only the chosen employees, or those of the user's restriction,
		/// are kept). A payment that is not applied gives one row of its unapplied amount, and an
		/// invoice without distribution one row that is not split.
		/// </summary>
		public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
		{
			if (string.IsNullOrEmpty(SubTitle))
				SubTitle = GetDatesString();

			var criteria = new Criteria();
			criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType,
				new[] { SubLedgerTransactionType.Payment, SubLedgerTransactionType.MultiPayment, SubLedgerTransactionType.ExternalPayment }, Criterion.Operators.In), Criteria.LogicalOperartors.And);
			AddDateRangeCriteria(criteria, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate);
			AddMatterCriteria(criteria, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);
			var payments = new SubLedgerTransactionCollection(Context);
			payments.Load(criteria);

			HashSet<int> actorIds = GetActorIds();
			var result = new List<RpARPaymentStats>();
			foreach (SubLedgerTransaction payment in payments.OrderBy(x => x.TransDate).ThenBy(x => x.Id))
			{
				List<AppliedDetail> applied = payment.AppliedDetails.Where(x => !x.IsDeleted).ToList();
				decimal unapplied = Math.Abs(payment.TotalPayAmount) - applied.Sum(x => Math.Abs(x.Amount));
				if (!applied.Any())
				{
					if (actorIds == null)
						result.Add(new RpARPaymentStats(payment, null) { Unapplied = unapplied });
					continue;
				}

				foreach (AppliedDetail detail in applied)
				{
					SubLedgerTransaction invoice = detail.AppliedToRef;
					var distribution = invoice is ClientTransaction
						? ((ClientTransaction)invoice).Distribution.Where(x => x.TotalMnt != 0).ToList()
						: new List<SubLedgerDistribution>();
					decimal total = distribution.Sum(x => x.TotalMnt);
					if (total == 0)
					{
						if (actorIds == null)
							result.Add(CreateSplit(payment, invoice, detail, null, 1m, unapplied));
						continue;
					}
					foreach (SubLedgerDistribution share in distribution.Where(x => actorIds == null || actorIds.Contains(x.ActorId)))
						result.Add(CreateSplit(payment, invoice, detail, share.ActorRef, share.TotalMnt / total, unapplied));
				}

				if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
					break;
			}
			return result;
		}

		/// <summary>
		/// The row of the part of an applied amount that goes to one employee (ratio 1 when not
		/// split); the fee, outlay and tax parts are shared in the same ratio.
		/// </summary>
		private static RpARPaymentStats CreateSplit(SubLedgerTransaction payment, SubLedgerTransaction invoice, AppliedDetail detail, Actor employee, decimal ratio, decimal unapplied)
		{
			return new RpARPaymentStats(payment, invoice)
			{
				BalanceBeforeSplit = Math.Abs(detail.Amount),
				SplitEmploye = employee != null ? new RpActorItem(employee) : null,
				SplitPercent = Math.Round(ratio * 100m, 2),
				SplitFee = Math.Round(detail.FeeAmount * ratio, 2),
				SplitOutlay = Math.Round(detail.OutlayAmount * ratio, 2),
				SplitTax = Math.Round((detail.Tax1Amount + detail.Tax2Amount) * ratio, 2),
				SplitInterest = Math.Round((Math.Abs(detail.Amount) - detail.FeeAmount - detail.OutlayAmount - detail.Tax1Amount - detail.Tax2Amount) * ratio, 2),
				Unapplied = unapplied,
			};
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
