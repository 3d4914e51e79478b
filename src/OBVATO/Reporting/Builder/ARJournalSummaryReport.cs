/*
 * Builds the summary journal of client transactions. FetchData filters sub-ledger transactions by
 * client transaction type, the report's date range and the chosen matter, then loads them and
 * turns each client transaction into an RpARJournal row. The constructor passes the base the
 * context returned by GetUnrestrictedContext, not the caller's context. GetAvailableParams offers
 * the date range and matter choice that FetchData reads back through Dates and AddMatterCriteria.
 */
using OBVATO.Core.Business.Ledger;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.Conflict;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;

using System.Collections.Generic;
using System.Linq;


namespace OBVATO.Reporting.Builder
{
	#region ARJournalSummaryReport

	public class ARJournalSummaryReport : BaseReport, IReportBuilder
	{

		#region Constructors
		public ARJournalSummaryReport(Context context) : this(context, null)
		{
		}

		public ARJournalSummaryReport(Context context, DateRange range) : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
		{
			Dates = range;

			Title = "Journal sommaire";
			SubTitle = "";
		}

		public override int GetReportSystemId()
		{
			return 219;
		}
		#endregion
		public override ReportBuilderParams GetAvailableParams()
		{
			return base.GetAvailableParams()
			| ReportBuilderParams.DateRange
			| ReportBuilderParams.MatterChoice
			;
		}

		public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
		{
			// The subtitle is filled from the dates only while it is still empty, so a subtitle
			// set by the caller is kept.
			if (string.IsNullOrEmpty(SubTitle)) SubTitle = GetDatesString();

			List<RpARJournal> summaries = new List<RpARJournal>();
			SubLedgerTransactionCollection transactions = new SubLedgerTransactionCollection(Context);

			var criteria = new Criteria();
			criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, BTSubLedgerTransaction.ClientTransactionTypes, Criterion.Operators.In), Criteria.LogicalOperartors.And);
			BTCriteria.AddDateRangeCriteria(criteria, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, Dates);
			AddMatterCriteria(criteria, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);

			transactions.Load(criteria);

			// OfType keeps only the loaded entries that are ClientTransaction objects and skips
			// any other type; sorting by Id makes the row order independent of the load order.
			foreach (ClientTransaction transaction in transactions.OfType<ClientTransaction>().OrderBy(x => x.Id))
			{
				summaries.Add(new RpARJournal(transaction));
			}

			return summaries; 
		}

		public override long GetCount()
		{
			return 0;
		}

		public override string DataName
		{
			get { return "Transactions"; }
		}

	}
	#endregion
}
