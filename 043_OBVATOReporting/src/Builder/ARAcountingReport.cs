using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;
using static OBVATO.Core.DataObjects.AccountsReceivableAccounts;

namespace OBVATO.Reporting.Builder
{
	/// <summary>
	/// Receivables-to-ledger reconciliation report; the default constructor processes deposits,
	/// while the id-based one turns deposit processing off.
	/// </summary>
	public class ARAcountingReport : BaseReport, IReportBuilder
	{
		private IEnumerable<int> m_ObjectIds;

		public ARAcountingReport(Context context) : base(context)
		{
			this.Title = JCReportingStrings.ARAccountingTitle;
			this.SubTitle = "";
			this.ProcessDeposits = true;
		}

		/// <summary>
		/// Chains to the context constructor first, so Title and SubTitle are set before
		/// ProcessDeposits is overridden to false.
		/// </summary>
		public ARAcountingReport(Context context, IEnumerable<int> ids) : this(context)
		{
			this.ObjectIds = ids;
			this.ProcessDeposits = false;
		}

		public override int GetReportSystemId()
		{
			return 235;
		}

		public override ReportBuilderParams GetAvailableParams()
		{
			return base.GetAvailableParams() | ReportBuilderParams.IncludeAllMattresses;
		}

		public override ReportParams GetReportParams(Context context)
		{
			ReportParams result = base.GetReportParams(context);
			// Ids and MatterIds are written only when non-empty, so an empty selection leaves
			// whatever the base params already hold.
			if (this.ObjectIds != null && this.ObjectIds.Any<int>())
			{
				result.Ids = this.ObjectIds.ToArray<int>();
			}
			if (this.MatterIds != null && this.MatterIds.Any<int>())
			{
				result.MatterIds = this.MatterIds;
			}
			if (this.Dates != null)
			{
				result.StartDate = this.Dates.Start;
				result.EndDate = this.Dates.End;
			}
			return result;
		}

		public override void SetReportParams(ReportParams reportParams)
		{
			base.SetReportParams(reportParams);
			// Empty id lists are ignored rather than clearing the current selection, which mirrors
			// GetReportParams.
			if (reportParams.Ids != null && reportParams.Ids.Any<int>())
			{
				this.ObjectIds = reportParams.Ids;
			}
			if (reportParams.MatterIds != null && reportParams.MatterIds.Any<int>())
			{
				this.MatterIds = reportParams.MatterIds;
			}
		}
		/// <summary>
		/// Returns null, not an empty list, when there are no criteria, so callers can tell "no
		/// filter" from "filter matched nothing".
		/// </summary>
		private IEnumerable<int> GetObjectIdsFromCriteria()
		{
			if (this.Criteria == null || this.Criteria.Count == 0)
				return null;
			var collection = new IndexedSubLedgerTransactionCollection(this.Context, null);
			return collection.GetIds(StandardAttributes.Id, this.Criteria, true);
		}
		public override long GetCount()
		{
			return 0L;
		}

		public override string DataName
		{
			get
			{
				return "Balance";
			}
		}
		public bool ProcessDeposits { get; set; }
		public IEnumerable<int> ObjectIds
		{
			get
			{
				return m_ObjectIds;
			}
			set
			{
				if (m_ObjectIds != value)
				{
					m_ObjectIds = value;
				}
			}
		}
	}
}
