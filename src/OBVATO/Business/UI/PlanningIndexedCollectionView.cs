using System;
using System.Collections;
using System.Linq;
using System.Windows;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The plannings (activity plans made from a timetable template) of the given matters, or of
	/// all the matters the user may see: a list to browse, opening a planning in its editor, or,
	/// with CloseOnSelect, a picker returning the planning chosen. ActivityReportView swaps itself
	/// for this list; EventHelper.SelectPlanning uses it as a picker.
	/// </summary>
	public class PlanningIndexedCollectionView : JCIndexedObjectCollectionView<IndexedObject<Planning>>
	{
		private readonly int[] m_MatterIds;

		public PlanningIndexedCollectionView(int[] matterIds, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
			: base(BTPlanning.GetIndexedPlanningAdditionalCriteria(matterIds, null), context, containerManager, closeOnSelect)
		{
			ModelUniqueTag = "PlanningIndexedCollectionView";
			m_MatterIds = matterIds;
			AllowSelectionMultiple = !closeOnSelect;
		}

		/// <summary>
		/// The title of the list, naming the matter when the list is for a single one.
		/// </summary>
		public string GetDefaultTitle()
		{
			if (m_MatterIds != null && m_MatterIds.Length == 1)
			{
				Matter matter = Singleton<MatterCreator>.Instance.Create(m_MatterIds[0], Context);
				if (matter != null)
					return string.Format("{0} - {1}", BUIStrings.PlanningManagementTitle, matter.Number);
			}
			return BUIStrings.PlanningManagementTitle;
		}

		/// <summary>
		/// Modal when picking (true when a planning was chosen); otherwise a window of its own.
		/// </summary>
		public bool ShowDialog()
		{
			JCEmptyWindow window = new JCEmptyWindow();
			window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ReminderIcon"] as Style;
			string title = string.IsNullOrEmpty(Title) ? GetDefaultTitle() : Title;
			if (CloseOnSelect)
			{
				bool result = ContainerManager.ShowModal(window, title, ControlView, this);
				DetachCollection();
				return result;
			}

			ContainerManager.ShowNonModal(window, title, ControlView, this);
			window.Closed += new EventHandler((x, y) => Collection = null);
			return true;
		}

		/// <summary>
		/// The planning selected, or null.
		/// </summary>
		public Planning GetSelectedPlanning()
		{
			int id = GetSelectedId();
			return id > 0 ? Singleton<PlanningCreator>.Instance.Create(id, Context) : null;
		}

		protected override IList CreateCollection(Context context, ICriteria presetCriteria)
		{
			return new VirtualizedIndexedPlanningCollection(context, presetCriteria);
		}

		protected override FilterCollection CreateFilters(Context context)
		{
			return BTPlanning.CreateFilters(context);
		}

		/// <summary>
		/// Picking closes the window; browsing opens the planning in its editor.
		/// </summary>
		protected override void ExecuteOpenItem(object parameter)
		{
			if (SelectedItems.Any())
			{
				if (CloseOnSelect)
					ContainerManager.CloseContainer(true);
				else
					EventHelper.EditPlanning(GetSelectedId(), null, Context);
			}
		}

		protected override void BuildColumnDefinitions()
		{
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtName, "Data.Name") { Width = 250, IsReadOnly = true, IsSortable = true, UniqueTag = "PlanningIndexedCollectionView.Name", AlwaysVisible = true });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDate, "Data.ReferenceDate") { Width = 100, IsReadOnly = true, IsSortable = true, UniqueTag = "PlanningIndexedCollectionView.ReferenceDate" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtMatter, "Data.Matter.Number") { Width = 120, IsReadOnly = true, IsSortable = true, UniqueTag = "PlanningIndexedCollectionView.Matter" });
		}
	}
}
