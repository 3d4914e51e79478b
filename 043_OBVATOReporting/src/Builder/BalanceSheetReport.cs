namespace OBVATO.Reporting.Builder
{
	using OBVATO;
	using OBVATO.Core.Business.Ledger;
	using OBVATO.Core.Conflict;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.DocGenerator.BusinessTools;
	using OBVATO.Core.DocGenerator.BusinessTools.TextSegments;
	using OBVATO.Core.DocGenerator.Exporters;
	using OBVATO.Core.BusinessTools.Ledger;
	using OBVATO.Core.Filter;
	using OBVATO.Core.Types;
	using OBVATO.Core;
	using OBVATO.MesuroMaitre.DataContracts;
	using OBVATO.Utilities;
	using OBVATO.Utilities.Helpers;


	#region BalanceSheetReport

	public class BalanceSheetReport : BaseReport, IReportBuilder
	{

		#region Constructors
		public BalanceSheetReport(Context context) : this(context, null)
		{
		}

		/// <summary>
		/// Range may be null, as the single-argument constructor passes; it is stored in Dates as
		/// is.
		/// </summary>
		public BalanceSheetReport(Context context, DateRange range) : base(context)
		{
			Dates = range;

			Title = "Bilan";
			SubTitle = "";
		}

		public override int GetReportSystemId()
		{
			return 201;
		}

		#endregion
		public override ReportBuilderParams GetAvailableParams()
		{
			// Offers one Date option on top of the base options, where the journal summary offers
			// a start and an end date.
			return base.GetAvailableParams()
			| ReportBuilderParams.Date;
		}
		public override long GetCount()
		{
			return 0;
		}

		public override string DataName
		{
			get { return "Balance"; }
		}

	}
	#endregion
}
