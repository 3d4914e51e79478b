/*
 * Lists the unbilled work in progress of the given matters, one row per activity with its date,
 * code, time, fees, outlays and total. A report date, if given, is fixed at construction and
 * folded into the preset criteria that VirtualizedTECReport loads with, so it can't change
 * afterwards. Without a date, every unbilled activity is shown. Filters come from BTTEC for the
 * same matters.
 */
using System;
using System.Collections;
using System.Windows;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The work in progress (TEC) of the matters given, one row an activity not invoiced at the
	/// report date (all of them when no date is given): the "All" view of JCMainTECView.
	/// </summary>
	public class TECReportView : BaseReportCollectionView<TECReportItem>
	{
		private readonly DateTime? m_MaxTECDate;

		public TECReportView(int[] matterIds, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false, DateTime? maxTECDate = null)
			: base(matterIds, context, containerManager, closeOnSelect)
		{
			m_MaxTECDate = maxTECDate;
			ModelUniqueTag = "TECReportView";
			// With a date, the existing preset criteria and the not-invoiced-at-that-date criteria
			// are joined with And under a new Criteria, so both must hold. A null PresetCriteria
			// leaves only the date criteria. Without a date, PresetCriteria stays as the base
			// class set it.
			if (maxTECDate.HasValue)
			{
				Criteria criteria = new Criteria();
				if (PresetCriteria != null)
					criteria.Add(PresetCriteria, Criteria.LogicalOperartors.And);
				criteria.Add(BTTEC.GetNotInvoicedCriteria(maxTECDate), Criteria.LogicalOperartors.And);
				PresetCriteria = criteria;
			}
		}

		/// <summary>
		/// Read only, since the date already sits in PresetCriteria and a later change here would
		/// not reach the loaded collection.
		/// </summary>
		public DateTime? MaxTECDate
		{
			get { return m_MaxTECDate; }
		}

		protected override IList CreateCollection(Context context, ICriteria presetCriteria)
		{
			return new VirtualizedTECReport(context, presetCriteria);
		}

		protected override FilterCollection CreateFilters(Context context)
		{
			return BTTEC.CreateTECReportFilters(context, MatterIds);
		}

		protected override void BuildColumnDefinitions()
		{
			// Column tags are fixed strings that start with the ModelUniqueTag set in the
			// constructor. The matter number and total can't be hidden, and the bureau column
			// appears only when there is more than one bureau.
			if (BTInfoBureau.IsMultiBureau(Context))
				ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.BureauTitle, "Data.InfoBureauIdentifiant") { IsReadOnly = true, IsSortable = true, UniqueTag = "TECReportView.InfoBureauIdentifiant" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterNumber, "Data.MatterNumber") { IsReadOnly = true, IsSortable = true, UniqueTag = "TECReportView.MatterNumber", AlwaysVisible = true });
			ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.TECDate, "Data.TecDate", Context) { IsReadOnly = true, IsSortable = true, UniqueTag = "TECReportView.TecDate" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ActivityDefCode, "Data.DefinitionCode") { IsReadOnly = true, IsSortable = true, UniqueTag = "TECReportView.DefinitionCode" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActivityDescription, "Data.Description") { Width = 250, IsReadOnly = true, IsSortable = true, UniqueTag = "TECReportView.Description" });
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.ActivityTime, "Data.RealTime") { IsReadOnly = true, IsSortable = true, UniqueTag = "TECReportView.RealTime" });
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.ActivityDefHonoraire, "Data.Honoraires") { IsReadOnly = true, IsSortable = true, UniqueTag = "TECReportView.Honoraires" });
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.ActivityDefDebours, "Data.Debours") { IsReadOnly = true, IsSortable = true, UniqueTag = "TECReportView.Debours" });
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.ActivityTotal, "Data.TotalTEC") { IsReadOnly = true, IsSortable = true, UniqueTag = "TECReportView.TotalTEC", AlwaysVisible = true });
		}
	}
}
