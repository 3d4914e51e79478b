/*
 * Builds a report list of activities whose base query is the inherited preset criteria, narrowed
 * by an optional date range. The same view type and invoiced-only flag go to the virtualized
 * collection, to the filters and to the column builder, so rows, filters and columns match for
 * each kind of report. The range is fixed at construction and applied once in the constructor.
 */
using System.Collections;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The activities recorded (or only those invoiced, isInvoicedOnly) in the date range, in
	/// detail or summed a matter, employee or code (the view type).
	/// </summary>
	public class InvoicedActivityReportView : BaseReportCollectionView<InvoicedActivityReportItem>
	{
		/// <summary>
		/// Chooses between the invoiced activities, filtered on the transaction date, and all
		/// recorded activities, filtered on the TEC date. It also adds the ".Invoiced" suffix to
		/// the column tags.
		/// </summary>
		private readonly bool m_IsInvoicedOnly;
		private readonly DateRange m_Range;
		/// <summary>
		/// Decides both the grouping the collection and filters produce and which columns
		/// BuildColumnDefinitions adds.
		/// </summary>
		private readonly InvoicedActivityViewType m_ViewType;

		public InvoicedActivityReportView(bool isInvoicedOnly, int[] matterIds, DateRange range, InvoicedActivityViewType viewType, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
			: base(matterIds, context, containerManager, closeOnSelect)
		{
			m_IsInvoicedOnly = isInvoicedOnly;
			m_Range = range;
			m_ViewType = viewType;
			// Each combination gets its own tag. For example, an invoiced Matters view gives
			// "InvoicedActivityReportView.Matters.Invoiced", so its column tags never mix with
			// those of the recorded Matters view.
			ModelUniqueTag = "InvoicedActivityReportView." + viewType + (isInvoicedOnly ? ".Invoiced" : string.Empty);
			// Runs after the base constructor and ANDs the range onto whatever PresetCriteria that
			// constructor left. An open range leaves the preset criteria unchanged.
			ICriteria rangeCriteria = GetRangeCriteria();
			if (rangeCriteria != null)
			{
				Criteria criteria = new Criteria();
				if (PresetCriteria != null)
					criteria.Add(PresetCriteria, Criteria.LogicalOperartors.And);
				criteria.Add(rangeCriteria, Criteria.LogicalOperartors.And);
				PresetCriteria = criteria;
			}
		}

		public InvoicedActivityViewType ViewType
		{
			get { return m_ViewType; }
		}

		public DateRange Range
		{
			get { return m_Range; }
		}

		/// <summary>
		/// True when the range was chosen by the user rather than the one the window opened with.
		/// </summary>
		public bool SpecificDateRange { get; set; }

		/// <summary>
		/// The activities of the range: by invoice date for the invoiced activities, by TEC date
		/// for the recorded ones; no restriction for an open range.
		/// </summary>
		private ICriteria GetRangeCriteria()
		{
			// A null range, or one with both ends null, gives null and the caller adds nothing.
			// One end alone gives a one-sided bound; for example, Start with no End gives only a
			// greater-or-equal criterion.
			if (m_Range == null || (m_Range.Start == null && m_Range.End == null))
				return null;
			Criteria criteria = new Criteria();
			// Both ends are inclusive: GreaterOrEqual on Start and LessOrEqual on End.
			if (m_IsInvoicedOnly)
			{
				if (m_Range.Start != null)
					criteria.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, m_Range.Start, Criterion.Operators.GreaterOrEqual), Criteria.LogicalOperartors.And);
				if (m_Range.End != null)
					criteria.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, m_Range.End, Criterion.Operators.LessOrEqual), Criteria.LogicalOperartors.And);
			}
			else
			{
				if (m_Range.Start != null)
					criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate, m_Range.Start, Criterion.Operators.GreaterOrEqual), Criteria.LogicalOperartors.And);
				if (m_Range.End != null)
					criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate, m_Range.End, Criterion.Operators.LessOrEqual), Criteria.LogicalOperartors.And);
			}
			return criteria;
		}

		protected override IList CreateCollection(Context context, ICriteria presetCriteria)
		{
			// The collection receives the view type and flag, so its rows are shaped for this
			// report kind.
			return new VirtualizedInvoicedActivityReport(context, presetCriteria) { ReportType = m_ViewType, IsInvoiceOnlyReport = m_IsInvoicedOnly };
		}

		protected override FilterCollection CreateFilters(Context context)
		{
			// The object initializer sets the report type and flag before Initialize runs, so the
			// filters are built for this report kind.
			InvoicedActivityReportFilters filters = new InvoicedActivityReportFilters(context) { ReportType = m_ViewType, IsInvoiceOnlyReport = m_IsInvoicedOnly };
			filters.Initialize(true);
			return filters;
		}

		protected override void BuildColumnDefinitions()
		{
			string tag = ModelUniqueTag;
			// The bureau column appears only when the context has several bureaus.
			if (BTInfoBureau.IsMultiBureau(Context))
				ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.BureauTitle, "Data.InfoBureauIdentifiant") { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".InfoBureauIdentifiant" });
			// The employee column appears only for the groupings by employee, and it cannot be
			// hidden.
			if (m_ViewType == InvoicedActivityViewType.Employee || m_ViewType == InvoicedActivityViewType.EmployeeMatter || m_ViewType == InvoicedActivityViewType.EmployeeCode)
				ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.Employee, "Data.EmployeeName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".EmployeeName", AlwaysVisible = true });
			// The matter, description and client columns appear for the detailed views and for
			// groupings that include the matter.
			if (m_ViewType == InvoicedActivityViewType.Detailed || m_ViewType == InvoicedActivityViewType.TecDetailed || m_ViewType == InvoicedActivityViewType.Matters || m_ViewType == InvoicedActivityViewType.EmployeeMatter)
			{
				ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterNumber, "Data.MatterNumber") { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".MatterNumber", AlwaysVisible = true });
				ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterDescription, "Data.MatterDescription") { Width = 250, IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".MatterDescription" });
				ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.ClientBOClassTypeName, "Data.ClientName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".ClientName" });
			}
			// Per-activity columns such as the TEC date, the description and the invoice number
			// make sense only in the detailed views.
			if (m_ViewType == InvoicedActivityViewType.Detailed || m_ViewType == InvoicedActivityViewType.TecDetailed)
			{
				ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.TECDate, "Data.TecDate", Context) { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".TecDate" });
				ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActivityDescription, "Data.Description") { Width = 250, IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".Description" });
				ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.InvoiceNumber, "Data.InvoiceNumber") { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".InvoiceNumber" });
				ColumnDefinitions.Add(new JCDateColumnDefinition(CoreStrings.ActivityInvoicedOn, "Data.InvoiceDate", Context) { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".InvoiceDate" });
			}
			// The code column appears for the detailed views and the code groupings. For example,
			// EmployeeCode shows the employee and the code, while Matters shows only the matter
			// columns and the amounts.
			if (m_ViewType != InvoicedActivityViewType.Matters && m_ViewType != InvoicedActivityViewType.Employee && m_ViewType != InvoicedActivityViewType.EmployeeMatter)
				ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ActivityDefCode, "Data.DefinitionCode") { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".DefinitionCode" });
			// The time, fee and outlay columns appear in every view type.
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.ActivityTime, "Data.TimeBillable") { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".TimeBillable" });
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.ActivityDefHonoraire, "Data.FeeBillableHourly") { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".FeeBillableHourly" });
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.ActivityDefDebours, "Data.Outlay") { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".Outlay" });
		}
	}
}
