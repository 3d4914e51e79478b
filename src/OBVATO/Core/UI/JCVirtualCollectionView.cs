using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Base of the lists read page by page from storage (virtualized and indexed collections): the
	/// search words and the filter collection are sent to the source, which filters and counts;
	/// the work runs on background tasks, one at a time (m_TaskSync), throttled, and IsLoading
	/// counts it.
	/// </summary>
	public abstract class JCVirtualCollectionView : JCCollectionView
	{
		private FilterCollection m_CustomFilters;
		private bool m_CanEditFilters;
		private ICommand m_AddMultiFilterItemCommand;
		private ICommand m_SaveMultiFilterItemsCommand;

		/// <summary>
		/// Held while a task changes the collection, its filters or IsLoading.
		/// </summary>
		protected object m_TaskSync = new object();

		/// <summary>
		/// Cancels the throttled work of the view when it is disposed.
		/// </summary>
		protected CancellationTokenSource m_CancellationToken = new CancellationTokenSource();

		protected JCThrottler m_UpdateFilterThrottler;
		protected JCThrottler m_UpdateCustomFiltersThrottler;
		protected JCThrottler m_UncheckFiltersThrottler;

		public JCVirtualCollectionView(IList collection, Context context = null, JCContainerManager containerManager = null, bool closeOnSelect = false)
			: base(collection, context, containerManager, closeOnSelect)
		{
			// Typing runs one query for the last state within half a second.
			m_UpdateFilterThrottler = new JCThrottler(1, new TimeSpan(0, 0, 0, 0, 500), true, m_CancellationToken.Token);
			m_UpdateCustomFiltersThrottler = new JCThrottler(1, new TimeSpan(0, 0, 0, 0, 500), true, m_CancellationToken.Token);
			m_UncheckFiltersThrottler = new JCThrottler(1, new TimeSpan(0, 0, 0, 0, 500), true, m_CancellationToken.Token);
		}

		/// <summary>
		/// The filters sent to the source with the search words.
		/// </summary>
		public new FilterCollection CustomFilters
		{
			get { return m_CustomFilters; }
			set
			{
				if (m_CustomFilters != value)
				{
					m_CustomFilters = value;
					NotifyPropertyChanged("CustomFilters");
				}
			}
		}

		/// <summary>
		/// Whether the user chooses the filters shown (and they are saved); otherwise the filters
		/// without a match are hidden.
		/// </summary>
		public bool CanEditFilters
		{
			get { return m_CanEditFilters; }
			set
			{
				if (m_CanEditFilters != value)
				{
					m_CanEditFilters = value;
					NotifyPropertyChanged("CanEditFilters");
				}
			}
		}

		/// <summary>
		/// The row of a virtual list: an IVirtualListItem that loads its record on demand.
		/// </summary>
		public new IVirtualListItem SelectedItem
		{
			get { return base.SelectedItem as IVirtualListItem; }
			set { base.SelectedItem = value; }
		}

		/// <summary>
		/// The selected rows of the virtual list.
		/// </summary>
		public new IEnumerable<IVirtualListItem> SelectedItems
		{
			get { return base.SelectedItems.OfType<IVirtualListItem>(); }
		}

		/// <summary>
		/// The source filters: the view itself does not filter its rows.
		/// </summary>
		protected override bool FiltersInView
		{
			get { return false; }
		}

		/// <summary>
		/// The entries of the filters come from the source; the rows are read again.
		/// </summary>
		protected override void UpdateCustomFilters()
		{
			UpdateFilter();
		}

		#region Toolbars

		public override ObservableCollection<IJCExecutableItem> LeftToolbarItems
		{
			get
			{
				if (m_LeftToolbarItems == null)
				{
					InitializeToolBar();
				}
				return m_LeftToolbarItems;
			}
		}

		public override ObservableCollection<IJCExecutableItem> RightToolbarItems
		{
			get
			{
				if (m_RightToolbarItems == null)
				{
					InitializeToolBar();
				}
				return m_RightToolbarItems;
			}
		}

		private void InitializeToolBar()
		{
			bool build = m_LeftToolbarItems == null && m_RightToolbarItems == null;
			if (m_LeftToolbarItems == null)
				m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
			if (m_RightToolbarItems == null)
				m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
			if (build)
				BuildToolBar();
		}

		/// <summary>
		/// Fills both toolbars when they are first read: reset of the filters on the left, add and
		/// open on the right. Views add their own buttons after calling the base.
		/// </summary>
		protected virtual void BuildToolBar()
		{
			LeftToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["RefreshButton"] as Style, ClearFiltersCommand, UIStrings.ResetFilters, null));
			if (CanAddItems)
			{
				RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["AddButton"] as Style, AddItemCommand, UIStrings.AddItemCommand, null));
			}
			RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["EditButton"] as Style, OpenItemCommand, UIStrings.ToolTipEdit, null));
		}

		#endregion

		#region Filter selection

		/// <summary>
		/// The items selected in the multi filters, as "Key:id,id" lines (JCCustomFilterSelections).
		/// </summary>
		public string GetSelectedFilters(FilterCollection filters)
		{
			var selections = new JCCustomFilterSelections();
			if (filters != null)
			{
				foreach (MultiFilter filter in filters.OfType<MultiFilter>())
				{
					var items = GetFilterItems(filter).Where(x => x.IsSelected).ToList();
					if (items.Count > 0)
					{
						selections.Add(filter.Key, string.Join(",", items.Select(x => x.Id)));
					}
				}
			}
			return selections.StringSettings;
		}

		/// <summary>
		/// Selects in the multi filters the items named by "Key:id,id" lines.
		/// </summary>
		public void SetSelectedFilters(string selectedFilters, FilterCollection filters)
		{
			if (string.IsNullOrEmpty(selectedFilters) || filters == null)
				return;

			var selections = new JCCustomFilterSelections();
			selections.StringSettings = selectedFilters;
			foreach (var selection in selections)
			{
				var filter = filters.OfType<MultiFilter>().FirstOrDefault(x => x.Key == selection.Filter);
				if (filter == null || string.IsNullOrEmpty(selection.Value))
					continue;

				var ids = new HashSet<string>(selection.Value.Split(',').Select(x => x.Trim()));
				foreach (var item in GetFilterItems(filter))
				{
					if (ids.Contains(item.Id.ToString()) || (item.StringId != null && ids.Contains(item.StringId)))
					{
						item.IsSelected = true;
					}
				}
			}
		}

		private static IEnumerable<FilterItem> GetFilterItems(MultiFilter filter)
		{
			var treeViewFilter = filter as TreeViewFilter;
			if (treeViewFilter != null)
				return treeViewFilter.GetFlatItems();
			return filter.Items;
		}

		#endregion

		#region Multi filter items

		/// <summary>
		/// Adds items to an editable multi filter (e.g. actors chosen by the user).
		/// </summary>
		public ICommand AddMultiFilterItemCommand
		{
			get
			{
				if (m_AddMultiFilterItemCommand == null)
					m_AddMultiFilterItemCommand = new RelayCommand(x => AddMultiFilterItem((MultiFilter)x), x => x is MultiFilter && ((MultiFilter)x).IsEditable && IsLoading == 0);
				return m_AddMultiFilterItemCommand;
			}
		}

		/// <summary>
		/// Saves the filters after their items changed and reads the rows again.
		/// </summary>
		public ICommand SaveMultiFilterItemsCommand
		{
			get
			{
				if (m_SaveMultiFilterItemsCommand == null)
					m_SaveMultiFilterItemsCommand = new RelayCommand(x => ExecuteSaveMultiFilterItems(), x => CustomFilters != null);
				return m_SaveMultiFilterItemsCommand;
			}
		}

		/// <summary>
		/// The view supplies the items its editable filters can take; the kinds it does not know are
		/// left as they are.
		/// </summary>
		protected virtual void AddMultiFilterItem(MultiFilter filter)
		{
		}

		private void ExecuteSaveMultiFilterItems()
		{
			if (CanEditFilters)
			{
				CustomFilters.SaveFilters(CustomFilters.GetFilterSetting());
			}
			UpdateFilter();
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_CancellationToken.Cancel();
			}
			base.Dispose(disposing);
		}
	}
}
