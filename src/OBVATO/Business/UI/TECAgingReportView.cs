/*
 * Lists the aging of unbilled work in progress at a report date, grouped by matter, client, client
 * responsible, matter responsible or employee according to the TECAgingReportType fixed at
 * construction. The type decides the tag under which the view keeps its model, the filters, the
 * leading columns and the grouping asked of the VirtualizedTECAgingReport collection. The report
 * date can change at any time. MaxTECDate stores it for a collection not yet built and passes it
 * on to one that already exists.
 */
using System;
using System.Collections;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The aging of the work in progress (TEC) at the report date, one row a matter, client,
	/// responsible or employee (the report type), with a column an aging interval.
	/// </summary>
	public class TECAgingReportView : BaseReportCollectionView<TECAgingReportItem>
	{
		private readonly TECAgingReportType m_ReportType;
		private DateTime? m_MaxTECDate;

		public TECAgingReportView(int[] matterIds, TECAgingReportType reportType, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
			: base(matterIds, context, containerManager, closeOnSelect)
		{
			m_ReportType = reportType;
			// Each report type gets its own tag, such as "TECAgingReportView.Client", and every
			// column tag below starts with it. This keeps the column settings of one type apart
			// from those of another.
			ModelUniqueTag = "TECAgingReportView." + reportType;
		}

		public TECAgingReportType ReportType
		{
			get { return m_ReportType; }
		}

		/// <summary>
		/// The report date: the work in progress not invoiced at that date. Set before the first load.
		/// </summary>
		public DateTime? MaxTECDate
		{
			get { return m_MaxTECDate; }
			set
			{
				m_MaxTECDate = value;
				// The collection exists only after CreateCollection has run. Before that, the
				// value waits in m_MaxTECDate and is handed over there.
				VirtualizedTECAgingReport report = Collection as VirtualizedTECAgingReport;
				if (report != null)
					report.LimitDate = value;
				NotifyPropertyChanged("MaxTECDate");
			}
		}

		protected override IList CreateCollection(Context context, ICriteria presetCriteria)
		{
			// The report type and the date set so far go to the new collection here. A null
			// LimitDate is passed as is.
			return new VirtualizedTECAgingReport(context, presetCriteria) { ReportType = m_ReportType, LimitDate = m_MaxTECDate };
		}

		protected override FilterCollection CreateFilters(Context context)
		{
			// The filters also take the report type, and Initialize runs only after it is set.
			TECAgingReportFilters filters = new TECAgingReportFilters(context) { ReportType = m_ReportType };
			filters.Initialize(true);
			return filters;
		}

		protected override void BuildColumnDefinitions()
		{
			string tag = ModelUniqueTag;
			// The bureau column comes first, and only when more than one bureau exists.
			if (BTInfoBureau.IsMultiBureau(Context))
				ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.BureauTitle, "Data.InfoBureauIdentifiant") { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".InfoBureauIdentifiant" });
			// The key column of each grouping is AlwaysVisible, so it can't be hidden. The Matter
			// and EmployeeMatter groupings add the matter number and description. The default
			// branch covers Employee and any other type, showing the employee name alone.
			switch (m_ReportType)
			{
				case TECAgingReportType.Matter:
					ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterNumber, "Data.MatterNumber") { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".MatterNumber", AlwaysVisible = true });
					ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterDescription, "Data.MatterDescription") { Width = 250, IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".MatterDescription" });
					ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.ClientBOClassTypeName, "Data.ClientName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".ClientName" });
					break;
				case TECAgingReportType.Client:
					ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.ClientBOClassTypeName, "Data.ClientName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".ClientName", AlwaysVisible = true });
					break;
				case TECAgingReportType.ERC:
					ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.MatterRoleClientResponsible, "Data.ERCName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".ERCName", AlwaysVisible = true });
					break;
				case TECAgingReportType.ERD:
					ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.MatterRoleMatterResponsible, "Data.ERDName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".ERDName", AlwaysVisible = true });
					break;
				case TECAgingReportType.EmployeeMatter:
					ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.Employee, "Data.EmployeeName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".EmployeeName", AlwaysVisible = true });
					ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterNumber, "Data.MatterNumber") { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".MatterNumber" });
					ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterDescription, "Data.MatterDescription") { Width = 250, IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".MatterDescription" });
					break;
				default:
					ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.Employee, "Data.EmployeeName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".EmployeeName", AlwaysVisible = true });
					break;
			}
			// One column per aging interval, in the order BTTEC returns them, sits between the
			// leading columns and the fee, outlay and overall totals. Of the totals, only the
			// overall total can't be hidden.
			AddAgingColumns(BTTEC.GetIntervals(Context), tag);
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.ActivityDefHonoraire, "Data.FeeTotal") { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".FeeTotal" });
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.ActivityDefDebours, "Data.OutlayTotal") { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".OutlayTotal" });
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.ActivityTotal, "Data.AgingTotal") { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".AgingTotal", AlwaysVisible = true });
		}
	}
}
