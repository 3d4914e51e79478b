/*
 * Shows the aging report as a virtualized collection. Its parameters (SupplierOnly, ReportType,
 * LimitDate) are copied into both the collection and the filters when the base view creates them.
 * ReportType and SupplierOnly are fixed at construction and are part of ModelUniqueTag, so each
 * variant gets distinct column tags. LimitDate is read only at creation, except that setting it
 * also pushes it into a VirtualizedAccountAgingReport that already exists.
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
	/// The aging of the accounts receivable (or payable, supplierOnly) at the limit date, one row a
	/// matter, client or responsible (the report type), with a column an aging interval.
	/// </summary>
	public class AccountAgingReportView : BaseReportCollectionView<AccountAgingReportItem>
	{
		private readonly bool m_SupplierOnly;
		private readonly AccountAgingReportType m_ReportType;
		private DateTime? m_LimitDate;

		public AccountAgingReportView(int[] matterIds, bool supplierOnly, AccountAgingReportType reportType, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
			: base(matterIds, context, containerManager, closeOnSelect)
		{
			m_SupplierOnly = supplierOnly;
			m_ReportType = reportType;
			// A supplier report of type Matter gets the tag
			// "AccountAgingReportView.Matter.Supplier", which starts every column's UniqueTag
			// below.
			ModelUniqueTag = "AccountAgingReportView." + reportType + (supplierOnly ? ".Supplier" : string.Empty);
		}

		public AccountAgingReportType ReportType
		{
			get { return m_ReportType; }
		}

		public bool SupplierOnly
		{
			get { return m_SupplierOnly; }
		}

		/// <summary>
		/// The date the balances are aged at. Set before the first load.
		/// </summary>
		public DateTime? LimitDate
		{
			get { return m_LimitDate; }
			set
			{
				m_LimitDate = value;
				// An existing collection receives the new date as well; the filters keep the value
				// they were built with.
				VirtualizedAccountAgingReport report = Collection as VirtualizedAccountAgingReport;
				if (report != null)
					report.LimitDate = value;
				NotifyPropertyChanged("LimitDate");
			}
		}

		protected override IList CreateCollection(Context context, ICriteria presetCriteria)
		{
			// Collection and filters are given the same three parameters, so the rows match the
			// filter panel.
			return new VirtualizedAccountAgingReport(context, presetCriteria) { SupplierOnly = m_SupplierOnly, ReportType = m_ReportType, LimitDate = m_LimitDate };
		}

		protected override FilterCollection CreateFilters(Context context)
		{
			AccountAgingReportFilters filters = new AccountAgingReportFilters(context) { SupplierOnly = m_SupplierOnly, ReportType = m_ReportType, LimitDate = m_LimitDate };
			filters.Initialize(true);
			return filters;
		}

		protected override void BuildColumnDefinitions()
		{
			string tag = ModelUniqueTag;
			// The bureau column is added only when the context has several bureaus.
			if (BTInfoBureau.IsMultiBureau(Context))
				ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.BureauTitle, "Data.InfoBureauIdentifiant") { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".InfoBureauIdentifiant" });
			// The columns that name a row depend on the report type: matter, the ERC responsible,
			// the ERD responsible, or the client for any other type.
			switch (m_ReportType)
			{
				case AccountAgingReportType.Matter:
					ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterNumber, "Data.MatterNumber") { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".MatterNumber", AlwaysVisible = true });
					ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterDescription, "Data.MatterDescription") { Width = 250, IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".MatterDescription" });
					ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.ClientBOClassTypeName, "Data.ClientName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".ClientName" });
					break;
				case AccountAgingReportType.ERC:
					// The title reads supplier responsible or client responsible depending on
					// SupplierOnly.
					ColumnDefinitions.Add(new JCTextColumnDefinition(m_SupplierOnly ? CoreStrings.MatterRoleSupplierResponsible : CoreStrings.MatterRoleClientResponsible, "Data.ERCName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".ERCName", AlwaysVisible = true });
					break;
				case AccountAgingReportType.ERD:
					ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.MatterRoleMatterResponsible, "Data.ERDName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".ERDName", AlwaysVisible = true });
					break;
				default:
					ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ClientCard, "Data.ClientNumber") { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".ClientNumber" });
					ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.ClientBOClassTypeName, "Data.ClientName") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".ClientName", AlwaysVisible = true });
					break;
			}
			// Then one aging column for each interval of this context, and the total as the last
			// column.
			AddAgingColumns(BTAccountAging.GetIntervals(Context), tag);
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.ActivityTotal, "Data.AgingTotal") { IsReadOnly = true, IsSortable = true, UniqueTag = tag + ".AgingTotal", AlwaysVisible = true });
		}
	}
}
