using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// A list of report rows (work in progress, aging, invoiced activities) shown in one of the
	/// views of a main report window: the rows of the matters given (all matters when none), with
	/// the window's command that changes the report date in its toolbar.
	/// </summary>
	public abstract class BaseReportCollectionView<T> : JCVirtualizedObjectCollectionView<T> where T : BaseReportItem
	{
		private ICommand m_ReportDateCommand;

		protected BaseReportCollectionView(int[] matterIds, Context context, JCContainerManager containerManager, bool closeOnSelect)
			: base(GetMatterCriteria(matterIds), context, containerManager, closeOnSelect)
		{
			MatterIds = matterIds;
		}

		public int[] MatterIds { get; private set; }

		/// <summary>
		/// The command of the main window that asks for another report date; shared by its views.
		/// </summary>
		public ICommand ReportDateCommand
		{
			get { return m_ReportDateCommand; }
			set
			{
				if (m_ReportDateCommand != value)
				{
					m_ReportDateCommand = value;
					NotifyPropertyChanged("ReportDateCommand");
				}
			}
		}

		/// <summary>
		/// The rows of the matters given; null (no restriction) when no matter is given.
		/// </summary>
		private static ICriteria GetMatterCriteria(int[] matterIds)
		{
			if (matterIds == null || matterIds.Length == 0)
				return null;
			return new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, matterIds, Criterion.Operators.In);
		}

		/// <summary>
		/// The ids of the rows chosen: the matter, client, person or activity of each row,
		/// depending on the grouping of the report.
		/// </summary>
		protected override int GetVirtualObjectId(T virtualObject)
		{
			return virtualObject.Id;
		}

		protected override void BuildToolBar()
		{
			base.BuildToolBar();
			LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["SortByDateButton"] as Style, "ReportDateCommand", this, UIStrings.TECDate));
			AddExportToExcelToolbarButton();
		}

		/// <summary>
		/// Opens the rows chosen: in picker mode (CloseOnSelect) the window closes with them.
		/// </summary>
		protected override void ExecuteOpenItem(object parameter)
		{
			if (CloseOnSelect && SelectedItems.Any())
				ContainerManager.CloseContainer(true);
		}

		protected override bool CanExecuteOpenItem(object parameter)
		{
			return CloseOnSelect && SelectedItems.Any();
		}

		/// <summary>
		/// The interval columns of an aging report (Data.Aging_0 to Data.Aging_n), titled with the
		/// intervals of the ledger settings ("0 - 30", ..., "90+").
		/// </summary>
		protected void AddAgingColumns(List<System.Tuple<int, int>> intervals, string uniqueTagPrefix)
		{
			if (intervals == null)
				return;
			for (int i = 0; i < intervals.Count && i < 10; i++)
			{
				System.Tuple<int, int> interval = intervals[i];
				string title = interval.Item2 > interval.Item1 ? string.Format("{0} - {1}", interval.Item1, interval.Item2) : string.Format("{0}+", interval.Item1);
				ColumnDefinitions.Add(new JCDecimalColumnDefinition(title, "Data.Aging_" + i) { IsReadOnly = true, IsSortable = true, UniqueTag = uniqueTagPrefix + ".Aging_" + i });
			}
		}
	}
}
