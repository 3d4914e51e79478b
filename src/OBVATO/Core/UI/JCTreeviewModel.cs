using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The model of a tree screen (classifications, document folders): the root items, the
	/// selected item with its edit control, the search text and the custom filters that hide the
	/// items matching neither (an item stays visible while one of its descendants matches), and
	/// the add, delete, open and clear-filters commands.
	/// </summary>
	public abstract class JCTreeviewModel : JCCoreView, ITreeviewRootModel
	{
		private ObservableCollection<ITreeviewItemModel> m_Roots;
		private ICollectionView m_RootsView;
		private ITreeviewItemModel m_SelectedItem;
		private string m_Filter;
		private JCFilters m_CustomFilters;
		private bool m_IsComputingFilter;
		private bool? m_ShowFilterActive;
		private ICommand m_AddItemCommand;
		private ICommand m_DeleteItemCommand;
		private ICommand m_OpenItemCommand;
		private ICommand m_ClearFiltersCommand;

		protected FrameworkElement m_SelectedItemPreviewControl;

		protected JCTreeviewModel(Context context = null, JCContainerManager containerManager = null)
			: base(context, containerManager)
		{
		}

		#region Tree

		public ObservableCollection<ITreeviewItemModel> Roots
		{
			get
			{
				if (m_Roots == null)
					m_Roots = new ObservableCollection<ITreeviewItemModel>();
				return m_Roots;
			}
		}

		/// <summary>
		/// The roots the tree shows: those not filtered out, sorted as the view asks.
		/// </summary>
		public ICollectionView RootsView
		{
			get
			{
				if (m_RootsView == null)
				{
					m_RootsView = CollectionViewSource.GetDefaultView(Roots);
					m_RootsView.Filter = x => !((ITreeviewItemModel)x).IsFilteredOut;
				}
				return m_RootsView;
			}
		}

		public ITreeviewItemModel SelectedItem
		{
			get { return m_SelectedItem; }
			set
			{
				if (m_SelectedItem != value)
				{
					m_SelectedItem = value;
					if (m_SelectedItem != null && !m_SelectedItem.IsSelected)
						m_SelectedItem.IsSelected = true;
					NotifyPropertyChanged("SelectedItem");
					NotifyPropertyChanged("SelectedItemPreviewControl");
				}
			}
		}

		/// <summary>
		/// The control that edits the selected item.
		/// </summary>
		public virtual FrameworkElement SelectedItemPreviewControl
		{
			get { return m_SelectedItemPreviewControl; }
			set
			{
				if (m_SelectedItemPreviewControl != value)
				{
					m_SelectedItemPreviewControl = value;
					NotifyPropertyChanged("SelectedItemPreviewControl");
				}
			}
		}

		/// <summary>
		/// Takes the item out of the tree; the selection moves to its parent.
		/// </summary>
		public void Remove(ITreeviewItemModel item)
		{
			if (item == null)
				return;
			if (item.Parent != null)
				item.Parent.Children.Remove(item);
			else
				Roots.Remove(item);
			if (SelectedItem == item)
				SelectedItem = item.Parent;
		}

		#endregion

		#region Filters

		/// <summary>
		/// The search text: each of its words must be found in an item's text.
		/// </summary>
		public string Filter
		{
			get { return m_Filter; }
			set
			{
				if (m_Filter != value)
				{
					m_Filter = value;
					NotifyPropertyChanged("Filter");
					UpdateFilters();
				}
			}
		}

		public JCFilters CustomFilters
		{
			get
			{
				if (m_CustomFilters == null)
				{
					m_CustomFilters = new JCFilters();
					m_CustomFilters.FilterChanged += CustomFilters_FilterChanged;
				}
				return m_CustomFilters;
			}
			set
			{
				if (m_CustomFilters != value)
				{
					if (m_CustomFilters != null)
						m_CustomFilters.FilterChanged -= CustomFilters_FilterChanged;
					m_CustomFilters = value;
					if (m_CustomFilters != null)
						m_CustomFilters.FilterChanged += CustomFilters_FilterChanged;
					NotifyPropertyChanged("CustomFilters");
				}
			}
		}

		/// <summary>
		/// True while the tree is being built or filtered.
		/// </summary>
		public bool IsComputingFilter
		{
			get { return m_IsComputingFilter; }
			set
			{
				if (m_IsComputingFilter != value)
				{
					m_IsComputingFilter = value;
					NotifyPropertyChanged("IsComputingFilter");
				}
			}
		}

		/// <summary>
		/// Null shows every item, true the active ones, false the inactive ones.
		/// </summary>
		public bool? ShowFilterActive
		{
			get { return m_ShowFilterActive; }
			set
			{
				if (m_ShowFilterActive != value)
				{
					m_ShowFilterActive = value;
					NotifyPropertyChanged("ShowFilterActive");
					UpdateFilters();
				}
			}
		}

		private void CustomFilters_FilterChanged(object sender, EventArgs e)
		{
			UpdateFilters();
		}

		/// <summary>
		/// Rebuilds the values of the custom filters from every item of the tree, then filters the
		/// tree again.
		/// </summary>
		public void UpdateFilters()
		{
			JCUIDispatcher.ExecuteUI(() =>
			{
				var items = GetAllItems();
				foreach (var filter in CustomFilters.ToList())
				{
					filter.BuildCustomFilters(items);
				}
				ApplyFilters(items);
			});
		}

		/// <summary>
		/// An item is shown when it matches the search words and the custom filters, or when one of
		/// its descendants does; the parents of a match are expanded while a search is active.
		/// </summary>
		private void ApplyFilters(IList<ITreeviewItemModel> items)
		{
			string[] words = string.IsNullOrWhiteSpace(m_Filter) ? null :
				m_Filter.RemoveDiatrics().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			bool searching = words != null || CustomFilters.IsSet();

			foreach (var item in items)
			{
				item.Filter = words;
				item.CustomFilters = CustomFilters;
				item.UpdateFilter();
				item.IsMatch = searching && !item.IsFilteredOut;
			}
			foreach (var item in items.Where(x => !x.IsFilteredOut).ToList())
			{
				foreach (var parent in item.GetAllParentsUpToRoot())
				{
					parent.IsFilteredOut = false;
					if (searching)
						parent.IsExpanded = true;
				}
			}
			foreach (var item in items)
			{
				item.ChildrenView.Refresh();
			}
			RootsView.Refresh();
		}

		private IList<ITreeviewItemModel> GetAllItems()
		{
			var items = new List<ITreeviewItemModel>();
			foreach (var root in Roots.ToList())
			{
				items.Add(root);
				items.AddRange(root.GetAllSubChildren());
			}
			return items;
		}

		#endregion

		#region Commands

		public ICommand AddItemCommand
		{
			get
			{
				if (m_AddItemCommand == null)
					m_AddItemCommand = new RelayCommand(x => ExecuteAddItemCommand(x), x => CanExecuteAddItemCommand(x));
				return m_AddItemCommand;
			}
		}

		public ICommand DeleteItemCommand
		{
			get
			{
				if (m_DeleteItemCommand == null)
					m_DeleteItemCommand = new RelayCommand(x => ExecuteDeleteItemCommand(x), x => CanExecuteDeleteItemCommand(x));
				return m_DeleteItemCommand;
			}
		}

		public ICommand OpenItemCommand
		{
			get
			{
				if (m_OpenItemCommand == null)
					m_OpenItemCommand = new RelayCommand(x => ExecuteOpenItemCommand(x), x => CanExecuteOpenItemCommand(x));
				return m_OpenItemCommand;
			}
		}

		/// <summary>
		/// Clears the search text and the selection of the custom filters.
		/// </summary>
		public ICommand ClearFiltersCommand
		{
			get
			{
				if (m_ClearFiltersCommand == null)
					m_ClearFiltersCommand = new RelayCommand(x => ExecuteClearFilters(), x => !string.IsNullOrEmpty(m_Filter) || CustomFilters.IsSet());
				return m_ClearFiltersCommand;
			}
		}

		private void ExecuteClearFilters()
		{
			m_Filter = string.Empty;
			NotifyPropertyChanged("Filter");
			CustomFilters.Clean();
			UpdateFilters();
		}

		protected abstract void ExecuteAddItemCommand(object parameter);

		protected abstract bool CanExecuteAddItemCommand(object parameter);

		protected abstract void ExecuteDeleteItemCommand(object parameter);

		/// <summary>
		/// An item can be deleted when one is selected; a derived model adds its own rights.
		/// </summary>
		protected virtual bool CanExecuteDeleteItemCommand(object parameter)
		{
			return SelectedItem != null;
		}

		/// <summary>
		/// Opening an item of the tree expands or collapses it.
		/// </summary>
		protected virtual void ExecuteOpenItemCommand(object parameter)
		{
			if (SelectedItem != null)
				SelectedItem.IsExpanded = !SelectedItem.IsExpanded;
		}

		protected virtual bool CanExecuteOpenItemCommand(object parameter)
		{
			return SelectedItem != null;
		}

		#endregion
	}
}
