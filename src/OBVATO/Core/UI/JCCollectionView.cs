using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The model of a list screen: the collection and the view of it that the grid shows, the
	/// column definitions, the search text and the custom filters that narrow the view, the
	/// selection with its preview, the toolbars and the add, open, remove, delete and export
	/// commands. Derived views supply the columns and what the commands do with their items.
	/// </summary>
	public abstract class JCCollectionView : JCCoreView, ICollectionModel, IJCToolbarMenu
	{
		#region Column widths shared by the list screens

		public static double s_ActorNameWidth = 220;
		public static double s_DateWidth = 90;
		public static double s_AmountWidth = 100;
		public static double s_PercentageWidth = 70;
		public static double s_PhoneNumberWidth = 120;
		public static double s_DescriptionWidth = 300;

		#endregion

		#region Fields

		private IList m_Collection;
		private ICollectionView m_CollectionView;
		private bool m_IsAttached;
		private object m_SelectedItem;
		private ObservableCollection<object> m_SelectedItems;
		private JCFilters m_CustomFilters;
		private bool m_CloseOnSelect;
		private bool m_AllowSelectionMultiple;
		private bool m_FilterWindowIsOpen = true;
		private bool m_IsComputingFilter;
		private int m_IsLoading;
		private bool m_IsFooterVisible;
		private bool m_CanEditPivotColumn;
		private bool m_IsVirtualizing = true;
		private VirtualizationMode m_VirtualizationMode = VirtualizationMode.Recycling;
		private bool m_ShouldShowOnlySelected;
		private DataGridHeadersVisibility m_HeadersVisibility = DataGridHeadersVisibility.Column;
		private JCPreviewModel m_PreviewModel;
		private PivotSettings m_PivotSettings;
		private ObservableCollection<object> m_ToolbarCommandDefinitions;
		private ObservableCollection<Enum> m_ExternalViews;
		private Enum m_SelectedExternalView;
		private List<object> m_ItemsToBeRemoved = new List<object>();
		private object m_NewItem;

		private ICommand m_OpenItemCommand;
		private ICommand m_EditItemCommand;
		private ICommand m_AddItemCommand;
		private ICommand m_RemoveItemCommand;
		private ICommand m_DeleteItemCommand;
		private ICommand m_ExportToExcelCommand;
		private ICommand m_ClearFiltersCommand;

		protected List<JCColumnDefinition> m_ColumnDefinitions;
		protected ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
		protected ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
		protected FrameworkElement m_SelectedItemPreviewControl;

		/// <summary>
		/// The search text, and its words without accents: an item is shown when each word is found
		/// in one of its searchable columns.
		/// </summary>
		protected string m_Filter;
		protected string[] m_normalFilters;

		#endregion

		#region Constructors

		public JCCollectionView(IList collection, Context context = null, JCContainerManager containerManager = null, bool closeOnSelect = false)
			: base(context, containerManager)
		{
			m_Collection = collection;
			m_CloseOnSelect = closeOnSelect;
			CanAddItems = true;
			CanRemoveItems = true;
		}

		#endregion

		#region ICollectionModel events

		public event ItemsSelectionChangedHandler ItemsSelectionChanged;
		public event ItemAddedEventHandler ItemAdded;
		public event ItemRemovedHandler ItemRemoved;
		public event EventHandler FilterChanged;
		public event PropertyChangedEventHandler CollectionPropertyChanged;
		public event NotifyCollectionChangedEventHandler CollectionChanged;
		public event CollectionItemModifiedEventHandler CollectionItemModified;

		#endregion

		#region Collection

		/// <summary>
		/// The items of the list. A new collection is attached in place of the old one.
		/// </summary>
		public IList Collection
		{
			get { return m_Collection; }
			set
			{
				if (m_Collection != value)
				{
					bool attached = m_IsAttached;
					if (attached)
					{
						DetachCollection();
					}
					m_Collection = value;
					if (attached)
					{
						AttachCollection();
					}
					NotifyPropertyChanged("Collection");
				}
			}
		}

		/// <summary>
		/// The view of the collection that the grid shows, with its sorting, grouping and filter;
		/// null while the collection is not attached.
		/// </summary>
		public ICollectionView CollectionView
		{
			get { return m_CollectionView; }
		}

		/// <summary>
		/// Whether the view applies the search text and the custom filters itself (a virtual
		/// collection filters at its source).
		/// </summary>
		protected virtual bool FiltersInView
		{
			get { return true; }
		}

		/// <summary>
		/// Whether the view follows its collection (between AttachCollection and DetachCollection).
		/// </summary>
		public bool CollectionIsAttached
		{
			get { return m_IsAttached; }
		}

		/// <summary>
		/// Follows the changes of the collection and of its items, and builds the filtered view.
		/// </summary>
		public virtual void AttachCollection()
		{
			if (m_IsAttached || m_Collection == null)
				return;

			m_IsAttached = true;
			if (m_Collection is INotifyCollectionChanged)
				((INotifyCollectionChanged)m_Collection).CollectionChanged += Collection_CollectionChanged;
			if (m_Collection is INotifyCollectionItemModified)
				((INotifyCollectionItemModified)m_Collection).CollectionItemModified += Collection_CollectionItemModified;
			if (m_Collection is INotifyPropertyChanged)
				((INotifyPropertyChanged)m_Collection).PropertyChanged += Collection_PropertyChanged;

			m_CollectionView = CollectionViewSource.GetDefaultView(m_Collection);
			if (m_CollectionView != null && FiltersInView && m_CollectionView.CanFilter)
			{
				m_CollectionView.Filter = FilterItem;
			}
			CustomFilters.FilterChanged -= m_CustomFilters_FilterChanged;
			CustomFilters.FilterChanged += m_CustomFilters_FilterChanged;
			UpdateCustomFilters();
			NotifyPropertyChanged("CollectionView");
		}

		/// <summary>
		/// Stops following the collection; the view is dropped.
		/// </summary>
		public virtual void DetachCollection()
		{
			if (!m_IsAttached)
				return;

			m_IsAttached = false;
			if (m_Collection is INotifyCollectionChanged)
				((INotifyCollectionChanged)m_Collection).CollectionChanged -= Collection_CollectionChanged;
			if (m_Collection is INotifyCollectionItemModified)
				((INotifyCollectionItemModified)m_Collection).CollectionItemModified -= Collection_CollectionItemModified;
			if (m_Collection is INotifyPropertyChanged)
				((INotifyPropertyChanged)m_Collection).PropertyChanged -= Collection_PropertyChanged;
			if (m_CustomFilters != null)
				m_CustomFilters.FilterChanged -= m_CustomFilters_FilterChanged;
			if (m_CollectionView != null && FiltersInView && m_CollectionView.CanFilter)
				m_CollectionView.Filter = null;
			m_CollectionView = null;
			NotifyPropertyChanged("CollectionView");
		}

		private void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnCollectionChanged(sender, e);
		}

		private void Collection_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
		{
			OnCollectionItemModified(sender, e);
		}

		private void Collection_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnCollectionPropertyChanged(sender, e);
		}

		/// <summary>
		/// Items were added or removed: the filter entries are rebuilt from the new content.
		/// </summary>
		protected virtual void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset)
			{
				if (m_SelectedItem != null && (m_Collection == null || !m_Collection.Contains(m_SelectedItem)))
				{
					SelectedItem = null;
				}
			}
			UpdateCustomFilters();
			NotifyCollectionChangedEventHandler handler = CollectionChanged;
			if (handler != null)
				handler(sender, e);
		}

		/// <summary>
		/// An item changed one of its properties: its filter values may have changed too.
		/// </summary>
		protected virtual void OnCollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
		{
			CollectionItemModifiedEventHandler handler = CollectionItemModified;
			if (handler != null)
				handler(sender, e);
		}

		protected virtual void OnCollectionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			PropertyChangedEventHandler handler = CollectionPropertyChanged;
			if (handler != null)
				handler(sender, e);
		}

		/// <summary>
		/// The collection is attached once its control is shown.
		/// </summary>
		protected override void OnControlViewLoaded(object sender, RoutedEventArgs e)
		{
			base.OnControlViewLoaded(sender, e);
			AttachCollection();
		}

		protected override FrameworkElement GetDefaultControl()
		{
			return new JCPivotControl() { DataContext = this };
		}

		/// <summary>
		/// The identity of an item, used to find it again in the collection (RefreshItem).
		/// </summary>
		protected virtual object GetId(object item)
		{
			return item;
		}

		#endregion

		#region Items

		/// <summary>
		/// Adds the item to the collection, selects it and tells the grid to show it.
		/// </summary>
		public virtual void AddItem(object item)
		{
			if (item == null || m_Collection == null)
				return;

			if (!m_Collection.Contains(item))
			{
				m_Collection.Add(item);
			}
			SelectedItem = item;
			OnItemAdded(item);
		}

		protected void OnItemAdded(object item)
		{
			ItemAddedEventHandler handler = ItemAdded;
			if (handler != null)
				handler(this, item);
		}

		/// <summary>
		/// Removes the item from the collection once the grid has played its removal.
		/// </summary>
		public async System.Threading.Tasks.Task RemoveItem(object item)
		{
			if (item == null || m_Collection == null)
				return;

			ItemRemovedHandler handler = ItemRemoved;
			if (handler != null)
			{
				var tasks = handler.GetInvocationList().Cast<ItemRemovedHandler>()
					.Select(x => x(this, item)).Where(x => x != null).ToArray();
				if (tasks.Length > 0)
					await System.Threading.Tasks.Task.WhenAll(tasks);
			}
			if (m_Collection.Contains(item))
			{
				m_Collection.Remove(item);
			}
			if (m_SelectedItem == item)
			{
				SelectedItem = null;
			}
		}

		/// <summary>
		/// Puts the item (reloaded elsewhere) in place of the one of the collection with the same
		/// identity, so the grid shows its new values; the selection stays on it.
		/// </summary>
		public void RefreshItem(object item)
		{
			if (item == null || m_Collection == null)
				return;

			object id = GetId(item);
			for (int i = 0; i < m_Collection.Count; i++)
			{
				object current = m_Collection[i];
				if (current == item || object.Equals(GetId(current), id))
				{
					bool wasSelected = m_SelectedItem == current;
					m_Collection[i] = item;
					if (wasSelected)
					{
						SetSelection(new[] { item });
					}
					break;
				}
			}
		}

		/// <summary>
		/// Selects the items and tells the grid to show them selected.
		/// </summary>
		public void SetSelection(IEnumerable items)
		{
			var selection = items == null ? new object[0] : items.Cast<object>().ToArray();
			SelectedItems.Clear();
			foreach (var item in selection)
				SelectedItems.Add(item);
			SelectedItem = selection.FirstOrDefault();
			ItemsSelectionChangedHandler handler = ItemsSelectionChanged;
			if (handler != null)
				handler(this, selection);
		}

		/// <summary>
		/// The items removed by the user and not yet deleted from storage.
		/// </summary>
		public List<object> ItemsToBeRemoved
		{
			get { return m_ItemsToBeRemoved; }
		}

		/// <summary>
		/// An item being created and not yet in the collection.
		/// </summary>
		public object NewItem
		{
			get { return m_NewItem; }
			set
			{
				if (m_NewItem != value)
				{
					m_NewItem = value;
					NotifyPropertyChanged("NewItem");
				}
			}
		}

		#endregion

		#region Selection and preview

		public object SelectedItem
		{
			get { return m_SelectedItem; }
			set
			{
				if (m_SelectedItem != value)
				{
					m_SelectedItem = value;
					if (m_PreviewModel != null)
						m_PreviewModel.PreviewData = value;
					NotifyPropertyChanged("SelectedItem");
					UpdatePreviewControl();
				}
			}
		}

		/// <summary>
		/// The items selected in the grid (several when AllowSelectionMultiple).
		/// </summary>
		public ObservableCollection<object> SelectedItems
		{
			get
			{
				if (m_SelectedItems == null)
					m_SelectedItems = new ObservableCollection<object>();
				return m_SelectedItems;
			}
		}

		/// <summary>
		/// The control that shows the selected item beside the list.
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
		/// The selection changed: the preview shows the new selected item.
		/// </summary>
		protected virtual void UpdatePreviewControl()
		{
			NotifyPropertyChanged("SelectedItemPreviewControl");
		}

		public JCPreviewModel PreviewModel
		{
			get
			{
				if (m_PreviewModel == null)
				{
					m_PreviewModel = new JCPreviewModel() { PreviewData = m_SelectedItem };
				}
				return m_PreviewModel;
			}
		}

		/// <summary>
		/// Whether only the selected items are shown.
		/// </summary>
		public bool ShouldShowOnlySelected
		{
			get { return m_ShouldShowOnlySelected; }
			set
			{
				if (m_ShouldShowOnlySelected != value)
				{
					m_ShouldShowOnlySelected = value;
					NotifyPropertyChanged("ShouldShowOnlySelected");
					UpdateFilter();
				}
			}
		}

		#endregion

		#region Options

		/// <summary>
		/// When true, opening an item closes the window with the item as its result.
		/// </summary>
		public bool CloseOnSelect
		{
			get { return m_CloseOnSelect; }
			set
			{
				if (m_CloseOnSelect != value)
				{
					m_CloseOnSelect = value;
					NotifyPropertyChanged("CloseOnSelect");
				}
			}
		}

		public bool AllowSelectionMultiple
		{
			get { return m_AllowSelectionMultiple; }
			set
			{
				if (m_AllowSelectionMultiple != value)
				{
					m_AllowSelectionMultiple = value;
					NotifyPropertyChanged("AllowSelectionMultiple");
				}
			}
		}

		/// <summary>
		/// Whether the panel of the search text and filters is open.
		/// </summary>
		public bool FilterWindowIsOpen
		{
			get { return m_FilterWindowIsOpen; }
			set
			{
				if (m_FilterWindowIsOpen != value)
				{
					m_FilterWindowIsOpen = value;
					NotifyPropertyChanged("FilterWindowIsOpen");
				}
			}
		}

		public bool CanAddItems { get; set; }

		public bool CanRemoveItems { get; set; }

		/// <summary>
		/// Whether the items can be reordered by dragging (the collection ranks its items).
		/// </summary>
		public bool AreItemsMoveable { get; set; }

		/// <summary>
		/// Counts the loads running; the commands wait while it is not zero.
		/// </summary>
		public int IsLoading
		{
			get { return m_IsLoading; }
			set
			{
				if (m_IsLoading != value)
				{
					m_IsLoading = value;
					NotifyPropertyChanged("IsLoading");
				}
			}
		}

		public bool IsFooterVisible
		{
			get { return m_IsFooterVisible; }
			set
			{
				if (m_IsFooterVisible != value)
				{
					m_IsFooterVisible = value;
					NotifyPropertyChanged("IsFooterVisible");
				}
			}
		}

		public bool CanEditPivotColumn
		{
			get { return m_CanEditPivotColumn; }
			set
			{
				if (m_CanEditPivotColumn != value)
				{
					m_CanEditPivotColumn = value;
					NotifyPropertyChanged("CanEditPivotColumn");
				}
			}
		}

		/// <summary>
		/// Whether the grid virtualizes its rows.
		/// </summary>
		public bool IsVirtualizing
		{
			get { return m_IsVirtualizing; }
			set
			{
				if (m_IsVirtualizing != value)
				{
					m_IsVirtualizing = value;
					NotifyPropertyChanged("IsVirtualizing");
				}
			}
		}

		/// <summary>
		/// How the grid virtualizes its rows (recycled or standard containers).
		/// </summary>
		public VirtualizationMode VirtualizationMode
		{
			get { return m_VirtualizationMode; }
			set
			{
				if (m_VirtualizationMode != value)
				{
					m_VirtualizationMode = value;
					NotifyPropertyChanged("VirtualizationMode");
				}
			}
		}

		public DataGridHeadersVisibility HeadersVisibility
		{
			get { return m_HeadersVisibility; }
			set
			{
				if (m_HeadersVisibility != value)
				{
					m_HeadersVisibility = value;
					NotifyPropertyChanged("HeadersVisibility");
				}
			}
		}

		/// <summary>
		/// Other views of the same records the user can switch to, and the one shown.
		/// </summary>
		public ObservableCollection<Enum> ExternalViews
		{
			get
			{
				if (m_ExternalViews == null)
					m_ExternalViews = new ObservableCollection<Enum>();
				return m_ExternalViews;
			}
		}

		public Enum SelectedExternalView
		{
			get { return m_SelectedExternalView; }
			set
			{
				if (!object.Equals(m_SelectedExternalView, value))
				{
					m_SelectedExternalView = value;
					NotifyPropertyChanged("SelectedExternalView");
				}
			}
		}

		#endregion

		#region Columns

		public virtual List<JCColumnDefinition> ColumnDefinitions
		{
			get
			{
				if (m_ColumnDefinitions == null)
					m_ColumnDefinitions = new List<JCColumnDefinition>();
				return m_ColumnDefinitions;
			}
		}

		/// <summary>
		/// Builds the columns of a view that makes them when it is initialized; the views that
		/// define them in their constructor keep them.
		/// </summary>
		protected virtual void BuildColumnDefinitions()
		{
		}

		/// <summary>
		/// Removes the sorting of the view.
		/// </summary>
		public void ClearSorts()
		{
			if (m_CollectionView != null)
			{
				m_CollectionView.SortDescriptions.Clear();
			}
			if (ControlView != null)
			{
				foreach (var grid in FindVisualChildren<DataGrid>(ControlView))
				{
					foreach (var column in grid.Columns)
						column.SortDirection = null;
				}
			}
		}

		#endregion

		#region Search text and custom filters

		/// <summary>
		/// The search text typed by the user.
		/// </summary>
		public string Filter
		{
			get { return m_Filter; }
			set
			{
				if (m_Filter != value)
				{
					m_Filter = value;
					m_normalFilters = string.IsNullOrWhiteSpace(value) ? null :
						value.RemoveDiatrics().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					NotifyPropertyChanged("Filter");
					UpdateFilter();
				}
			}
		}

		/// <summary>
		/// The filters of the columns marked as custom filters and those added by the view.
		/// </summary>
		public JCFilters CustomFilters
		{
			get
			{
				if (m_CustomFilters == null)
				{
					m_CustomFilters = new JCFilters();
					if (m_IsAttached)
						m_CustomFilters.FilterChanged += m_CustomFilters_FilterChanged;
				}
				return m_CustomFilters;
			}
			set
			{
				if (m_CustomFilters != value)
				{
					if (m_CustomFilters != null)
						m_CustomFilters.FilterChanged -= m_CustomFilters_FilterChanged;
					m_CustomFilters = value;
					if (m_CustomFilters != null && m_IsAttached)
						m_CustomFilters.FilterChanged += m_CustomFilters_FilterChanged;
					NotifyPropertyChanged("CustomFilters");
					UpdateCustomFilters();
				}
			}
		}

		/// <summary>
		/// True while the view is being filtered again.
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
		/// Adds a filter for each column marked as a custom filter, reading the column's value on
		/// items of the given type.
		/// </summary>
		public void InitializeCustomFilters(Type itemType)
		{
			foreach (var column in ColumnDefinitions.Where(x => x.IsCustomFilter && !string.IsNullOrEmpty(x.BindingName)))
			{
				var definition = column;
				IJCFilter filter;
				PropertyInfo property = itemType != null && !definition.BindingName.Contains(".") ? itemType.GetProperty(definition.BindingName) : null;
				if (property != null)
				{
					filter = new JCPropertyFilter()
					{
						Name = definition.Name,
						NameFunc = definition.NameFunc,
						Property = property,
						Converter = definition.Converter,
						ConverterParameter = definition.ConverterParameter
					};
				}
				else
				{
					filter = new JCDelegateFilter(definition.Name, x => GetColumnValue(x, definition)) { NameFunc = definition.NameFunc };
				}
				CustomFilters.Add(filter);
			}
			UpdateCustomFilters();
		}

		/// <summary>
		/// Removes every custom filter.
		/// </summary>
		public void ClearCustomFilters()
		{
			CustomFilters.Clear();
			UpdateFilter();
		}

		/// <summary>
		/// Presets the filters from "Filter:Value" lines (values joined by semicolons);
		/// cumulateFilters keeps the selection of the filters that are not named, otherwise they
		/// lose it.
		/// </summary>
		public void InitSelection(string selectedFilters, bool cumulateFilters)
		{
			var selections = new JCCustomFilterSelections();
			selections.StringSettings = selectedFilters ?? string.Empty;
			if (!cumulateFilters)
			{
				foreach (var filter in CustomFilters.Where(f => !selections.Any(s => s.Filter == f.Key || s.Filter == f.Name)))
				{
					filter.Clean();
				}
			}
			foreach (var selection in selections)
			{
				var filter = CustomFilters.FirstOrDefault(x => x.Key == selection.Filter || x.Name == selection.Filter);
				if (filter != null)
				{
					filter.SelectedValues = selection.Value;
				}
			}
			UpdateFilter();
		}

		/// <summary>
		/// The selection of the custom filters as "Filter:Value" lines.
		/// </summary>
		public string GetSelectedFilters()
		{
			var selections = new JCCustomFilterSelections();
			foreach (var filter in CustomFilters.Where(x => x.IsSet()))
			{
				selections.Add(filter.Key, filter.SelectedValues);
			}
			return selections.StringSettings;
		}

		protected virtual void m_CustomFilters_FilterChanged(object sender, EventArgs e)
		{
			UpdateFilter();
		}

		/// <summary>
		/// Filters the view again with the search text and the custom filters.
		/// </summary>
		protected internal virtual void UpdateFilter()
		{
			IsComputingFilter = true;
			try
			{
				if (m_CollectionView != null)
				{
					m_CollectionView.Refresh();
				}
				if (m_SelectedItem != null && !FilterItem(m_SelectedItem))
				{
					SelectedItem = null;
				}
			}
			finally
			{
				IsComputingFilter = false;
			}
			EventHandler handler = FilterChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Rebuilds the entries of the custom filters from the items of the collection.
		/// </summary>
		protected virtual void UpdateCustomFilters()
		{
			if (m_CustomFilters == null || m_Collection == null)
				return;
			foreach (var filter in m_CustomFilters.ToList())
			{
				filter.BuildCustomFilters(m_Collection);
			}
		}

		protected virtual bool CanUncheckFilters()
		{
			return !string.IsNullOrEmpty(m_Filter) || (m_CustomFilters != null && m_CustomFilters.IsSet()) || m_ShouldShowOnlySelected;
		}

		/// <summary>
		/// Clears the search text and the selection of every filter.
		/// </summary>
		protected virtual void UncheckFilters()
		{
			m_ShouldShowOnlySelected = false;
			m_Filter = string.Empty;
			m_normalFilters = null;
			NotifyPropertyChanged("Filter");
			NotifyPropertyChanged("ShouldShowOnlySelected");
			if (m_CustomFilters != null)
			{
				m_CustomFilters.Clean();
			}
			UpdateFilter();
		}

		/// <summary>
		/// Rebuilds the filters (their definitions may have changed).
		/// </summary>
		protected virtual void ReloadFilters()
		{
			UpdateCustomFilters();
			UpdateFilter();
		}

		/// <summary>
		/// True when the item passes the search text, every custom filter that is set and, when
		/// only the selection is shown, is selected.
		/// </summary>
		protected virtual bool FilterItem(object item)
		{
			if (m_ShouldShowOnlySelected && !SelectedItems.Contains(item) && item != m_SelectedItem)
				return false;
			if (m_CustomFilters != null && !m_CustomFilters.Filter(item))
				return false;
			if (m_normalFilters == null || m_normalFilters.Length == 0)
				return true;

			var texts = ColumnDefinitions.Where(x => x.CanBeFiltered)
				.Select(x => GetColumnText(item, x))
				.Where(x => !string.IsNullOrEmpty(x))
				.Select(x => x.RemoveDiatrics())
				.ToList();
			return m_normalFilters.All(word => texts.Any(text => text.IndexOf(word, StringComparison.CurrentCultureIgnoreCase) >= 0));
		}

		/// <summary>
		/// The value the column shows for the item: the bound path, through the column's converter.
		/// </summary>
		protected static object GetColumnValue(object item, JCColumnDefinition column)
		{
			object value;
			try
			{
				if (string.IsNullOrEmpty(column.BindingName) || column.BindingName == ".")
					value = item;
				else
					value = System.Web.UI.DataBinder.Eval(item, column.BindingName);
			}
			catch (Exception)
			{
				// A path that some items do not have (another type in the list) gives no value.
				value = null;
			}
			if (column.Converter != null)
			{
				value = column.Converter.Convert(value, typeof(string), column.ConverterParameter, System.Globalization.CultureInfo.CurrentUICulture);
			}
			return value;
		}

		private static string GetColumnText(object item, JCColumnDefinition column)
		{
			var value = GetColumnValue(item, column);
			if (value == null)
				return null;
			if (value is IEnumerable && !(value is string))
				return string.Join(" ", ((IEnumerable)value).Cast<object>().Where(x => x != null));
			return value.ToString();
		}

		#endregion

		#region Pivot settings

		/// <summary>
		/// The saved layout of the list (search text, filters, columns), kept with the view's
		/// settings under its ModelUniqueTag.
		/// </summary>
		public PivotSettings PivotSettings
		{
			get { return m_PivotSettings; }
			set
			{
				if (m_PivotSettings != value)
				{
					m_PivotSettings = value;
					NotifyPropertyChanged("PivotSettings");
				}
			}
		}

		/// <summary>
		/// Reads the saved layout and applies its search text, filters and panel state.
		/// </summary>
		public void LoadPivotSettings()
		{
			if (PivotSettings == null && Settings != null)
			{
				var settings = Settings.Get<PivotSettings>(PivotSettings.c_Name);
				if (settings == null)
				{
					settings = new PivotSettings();
					Settings.Add(settings);
				}
				PivotSettings = settings;
			}
			if (PivotSettings == null)
				return;

			if (PivotSettings.FiltersClosed.HasValue)
				FilterWindowIsOpen = !PivotSettings.FiltersClosed.Value;
			if (!string.IsNullOrEmpty(PivotSettings.SelectedFilters))
				InitSelection(PivotSettings.SelectedFilters, false);
			if (PivotSettings.TextFilter != null)
				Filter = PivotSettings.TextFilter;
			ApplyColumnSettings();
		}

		/// <summary>
		/// Takes the current layout of the list into its settings and saves them.
		/// </summary>
		public void SavePivotSettings()
		{
			if (PivotSettings == null)
				return;

			PivotSettings.FiltersClosed = !FilterWindowIsOpen;
			PivotSettings.TextFilter = m_Filter;
			PivotSettings.SelectedFilters = GetSelectedFilters();
			var grid = ControlView != null ? FindVisualChildren<DataGrid>(ControlView).FirstOrDefault() : null;
			if (grid != null)
			{
				PivotSettings.Columns = grid.Columns.Select(x => new PivotColumnSettings(x)).Where(x => x.UniqueId != null).ToList();
			}
			DoSavePivotSettings();
		}

		/// <summary>
		/// Writes the settings of the view.
		/// </summary>
		protected void DoSavePivotSettings()
		{
			if (PivotSettings != null)
			{
				SaveSettings();
			}
		}

		private void ApplyColumnSettings()
		{
			if (PivotSettings.Columns == null || ControlView == null)
				return;
			var grid = FindVisualChildren<DataGrid>(ControlView).FirstOrDefault();
			if (grid == null)
				return;

			foreach (var column in grid.Columns)
			{
				string id = new PivotColumnSettings(column).UniqueId;
				var setting = PivotSettings.Columns.FirstOrDefault(x => x.UniqueId != null && x.UniqueId == id);
				if (setting == null)
					continue;
				if (setting.Width > 0)
					column.Width = new DataGridLength(setting.Width);
				if (setting.DisplayIndex >= 0 && setting.DisplayIndex < grid.Columns.Count)
					column.DisplayIndex = setting.DisplayIndex;
				column.Visibility = setting.IsHidden ? Visibility.Collapsed : Visibility.Visible;
			}
		}

		private static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
		{
			if (parent == null)
				yield break;
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);
				if (child is T)
					yield return (T)child;
				foreach (var descendant in FindVisualChildren<T>(child))
					yield return descendant;
			}
		}

		#endregion

		#region Toolbars

		/// <summary>
		/// The buttons on the left of the toolbar (reports, export, filters).
		/// </summary>
		public virtual ObservableCollection<IJCExecutableItem> LeftToolbarItems
		{
			get
			{
				if (m_LeftToolbarItems == null)
				{
					m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
				}
				return m_LeftToolbarItems;
			}
		}

		/// <summary>
		/// The buttons on the right of the toolbar: by default, add and delete.
		/// </summary>
		public virtual ObservableCollection<IJCExecutableItem> RightToolbarItems
		{
			get
			{
				if (m_RightToolbarItems == null)
				{
					m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
					m_RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["AddButton"] as Style, AddItemCommand, UIStrings.AddItemCommand));
					m_RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["DeleteButton"] as Style, DeleteItemCommand, UIStrings.ToolTipDelete));
				}
				return m_RightToolbarItems;
			}
		}

		/// <summary>
		/// Puts the add button (AddItemCommand) first in the right toolbar, once.
		/// </summary>
		protected void SetAddItemCommandToolbarItem()
		{
			if (!RightToolbarItems.OfType<JCStandardToolbarItemModel>().Any(x => x.DoCommand == AddItemCommand))
				RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["AddButton"] as Style, AddItemCommand, UIStrings.AddItemCommand));
		}

		/// <summary>
		/// Adds a column with the edit button of each row (it opens the row's item).
		/// </summary>
		protected void AddEditItemCommand()
		{
			ColumnDefinitions.Add(new JCCommandColumnDefinition(EditItemCommand) { Width = 30 });
		}

		/// <summary>
		/// Extra toolbar entries: commands, command lists or creators of controls.
		/// </summary>
		public ObservableCollection<object> ToolbarCommandDefinitions
		{
			get
			{
				if (m_ToolbarCommandDefinitions == null)
					m_ToolbarCommandDefinitions = new ObservableCollection<object>();
				return m_ToolbarCommandDefinitions;
			}
		}

		/// <summary>
		/// Adds the export to Excel button on the left of the toolbar.
		/// </summary>
		public void AddExportToExcelToolbarButton()
		{
			LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["ExportToExcelButton"] as Style, ExportToExcelCommand, UIStrings.TxtExportToExcelCommand));
		}

		#endregion

		#region Commands

		public ICommand OpenItemCommand
		{
			get
			{
				if (m_OpenItemCommand == null)
					m_OpenItemCommand = new RelayCommand(x => ExecuteOpenItem(x), x => CanExecuteOpenItem(x));
				return m_OpenItemCommand;
			}
			set
			{
				if (m_OpenItemCommand != value)
				{
					m_OpenItemCommand = value;
					NotifyPropertyChanged("OpenItemCommand");
				}
			}
		}

		/// <summary>
		/// Opens the item of a row (the edit button of the row's column).
		/// </summary>
		public ICommand EditItemCommand
		{
			get
			{
				if (m_EditItemCommand == null)
					m_EditItemCommand = new NamedRelayCommand(UIStrings.ToolTipEdit, x => { if (x != null) SelectedItem = x; ExecuteOpenItem(x); }, x => CanExecuteOpenItem(x)) { IconResourceKey = "EditButton" };
				return m_EditItemCommand;
			}
		}

		public ICommand AddItemCommand
		{
			get
			{
				if (m_AddItemCommand == null)
					m_AddItemCommand = new RelayCommand(x => ExecuteAddItem(x), x => CanExecuteAddItem(x));
				return m_AddItemCommand;
			}
		}

		public ICommand RemoveItemCommand
		{
			get
			{
				if (m_RemoveItemCommand == null)
					m_RemoveItemCommand = new NamedRelayCommand(UIStrings.RemoveItemCommand, x => ExecuteRemoveItem(x), x => CanExecuteRemoveItem(x)) { IconResourceKey = "DeleteButton" };
				return m_RemoveItemCommand;
			}
		}

		public ICommand DeleteItemCommand
		{
			get
			{
				if (m_DeleteItemCommand == null)
					m_DeleteItemCommand = new RelayCommand(x => ExecuteDeleteItem(x), x => CanExecuteDeleteItem(x));
				return m_DeleteItemCommand;
			}
		}

		public ICommand ExportToExcelCommand
		{
			get
			{
				if (m_ExportToExcelCommand == null)
					m_ExportToExcelCommand = new RelayCommand(x => ExecuteExportToExcel(x), x => CanExecuteExportToExcel(x));
				return m_ExportToExcelCommand;
			}
		}

		/// <summary>
		/// Clears the search text and the filters.
		/// </summary>
		public ICommand ClearFiltersCommand
		{
			get
			{
				if (m_ClearFiltersCommand == null)
					m_ClearFiltersCommand = new RelayCommand(x => UncheckFilters(), x => CanUncheckFilters());
				return m_ClearFiltersCommand;
			}
		}

		/// <summary>
		/// Picker mode, as the indexed and virtualized lists have it: opening an item accepts it and
		/// closes the container; the tool bars hold only Accept and Reset filters.
		/// </summary>
		public void InitializeFind()
		{
			CloseOnSelect = true;
			RightToolbarItems.Clear();
			RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ToolbarOkIconButton"] as Style,
				OpenItemCommand, UIStrings.TxtAcceptSelect, null));
			LeftToolbarItems.Clear();
			LeftToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["RefreshButton"] as Style,
				ClearFiltersCommand, UIStrings.ResetFilters, null));
		}

		/// <summary>
		/// Opening an item of a list shown to choose one closes the window with it.
		/// </summary>
		protected virtual void ExecuteOpenItem(object parameter)
		{
			if (CloseOnSelect && ContainerManager.CanCloseContainer())
			{
				ContainerManager.CloseContainer(true);
			}
		}

		protected virtual bool CanExecuteOpenItem(object parameter)
		{
			return SelectedItem != null;
		}

		/// <summary>
		/// Creates a new item and adds it to the list.
		/// </summary>
		protected virtual void ExecuteAddItem(object parameter)
		{
			var item = CreateNewItem(parameter);
			if (item != null)
			{
				AddItem(item);
			}
		}

		protected virtual bool CanExecuteAddItem(object parameter)
		{
			return CanAddItems && Collection != null && !Collection.IsReadOnly && !Collection.IsFixedSize;
		}

		/// <summary>
		/// A new item of the collection's item type, made with its constructor that takes nothing
		/// or the context; null when the type has neither.
		/// </summary>
		protected virtual object CreateNewItem(object parameter)
		{
			Type itemType = GetItemType();
			if (itemType == null || itemType.IsAbstract || itemType.IsInterface)
				return null;
			if (itemType.GetConstructor(new[] { typeof(Context) }) != null)
				return Activator.CreateInstance(itemType, Context);
			if (itemType.GetConstructor(Type.EmptyTypes) != null)
				return Activator.CreateInstance(itemType);
			return null;
		}

		private Type GetItemType()
		{
			if (Collection == null)
				return null;
			var listType = Collection.GetType().GetInterfaces().Concat(new[] { Collection.GetType() })
				.FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IList<>));
			return listType != null ? listType.GetGenericArguments()[0] : null;
		}

		/// <summary>
		/// Takes the item (the selected one by default) out of the list; it is kept in
		/// ItemsToBeRemoved until the view deletes it.
		/// </summary>
		protected virtual void ExecuteRemoveItem(object parameter)
		{
			var item = parameter ?? SelectedItem;
			if (item == null)
				return;
			if (!ItemsToBeRemoved.Contains(item))
				ItemsToBeRemoved.Add(item);
			RemoveItem(item);
		}

		protected virtual bool CanExecuteRemoveItem(object parameter)
		{
			var item = parameter ?? SelectedItem;
			return CanRemoveItems && item != null && Collection != null && Collection.Contains(item) && !Collection.IsReadOnly;
		}

		/// <summary>
		/// Removes the item after the user confirms.
		/// </summary>
		protected virtual void ExecuteDeleteItem(object parameter)
		{
			if (CanExecuteDeleteItem(parameter) &&
				JCMsgBox.ShowYesNo(UIStrings.TxtDeleteConfirm, MessageBoxYesNoAction.Delete) == MessageBoxResult.Yes)
			{
				ExecuteRemoveItem(parameter);
			}
		}

		protected virtual bool CanExecuteDeleteItem(object parameter)
		{
			return CanExecuteRemoveItem(parameter);
		}

		/// <summary>
		/// Exports the selected rows, or every row the view shows, with the columns of the list.
		/// </summary>
		protected virtual void ExecuteExportToExcel(object parameter)
		{
			var excelGenerator = new ExportToExcel();
			if (SelectedItems.Count > 1)
			{
				excelGenerator.dataToPrint = SelectedItems.ToList();
			}
			else if (CollectionView != null)
			{
				excelGenerator.dataToPrint = CollectionView.Cast<object>().ToList();
			}
			else
			{
				excelGenerator.dataToPrint = Collection.Cast<object>().ToList();
			}
			if (ColumnDefinitions.Count > 0)
			{
				excelGenerator.SetColumns(ColumnDefinitions);
				excelGenerator.GenerateReport();
			}
		}

		protected virtual bool CanExecuteExportToExcel(object parameter)
		{
			return Collection != null && Collection.Count > 0;
		}

		#endregion

		#region Find

		/// <summary>
		/// Shows the list in the window to choose one item; returns it, or null when the user
		/// cancels.
		/// </summary>
		protected object DoFind(Window parentWindow, JCCoreWindow newWindow)
		{
			CloseOnSelect = true;
			ContainerManager.CanCloseParentWindow = true;
			if (parentWindow != null && parentWindow != newWindow && parentWindow.IsLoaded)
			{
				newWindow.Owner = parentWindow;
			}
			if (ContainerManager.ShowModal(newWindow, Title, ControlView, this))
			{
				return SelectedItem;
			}
			return null;
		}

		public T Find<T>(Window parentWindow, JCCoreWindow newWindow) where T : class
		{
			return DoFind(parentWindow, newWindow) as T;
		}

		#endregion

		#region Toggle Filter Active

		private bool? m_ShowFilterActive;
		private Visibility m_ToggleFilterActiveVisible = Visibility.Collapsed;
		private ICommand m_ToggleFilterActiveCommand;
		private ObservableCollection<NamedRelayCommand> m_ToggleFilterActiveCommands;

		/// <summary>
		/// null shows all records, true only the active ones, false only the inactive ones; the
		/// derived views read it in their custom filters and report subtitles.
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
					NotifyPropertyChanged("ToggleFilterActiveStyle");
					NotifyPropertyChanged("ToggleFilterActiveToolTip");
				}
			}
		}

		public Visibility ToggleFilterActiveVisible
		{
			get { return m_ToggleFilterActiveVisible; }
			set
			{
				if (m_ToggleFilterActiveVisible != value)
				{
					m_ToggleFilterActiveVisible = value;
					NotifyPropertyChanged("ToggleFilterActiveVisible");
				}
			}
		}

		public ICommand ToggleFilterActiveCommand
		{
			get
			{
				if (m_ToggleFilterActiveCommand == null)
				{
					m_ToggleFilterActiveCommand = new RelayCommand(_ => ExecuteToggleFilterActiveCommand("toggle"), _ => CanExecuteToggleFilterActiveCommand(null));
				}
				return m_ToggleFilterActiveCommand;
			}
		}

		public ObservableCollection<NamedRelayCommand> ToggleFilterActiveCommands
		{
			get
			{
				if (m_ToggleFilterActiveCommands == null)
				{
					m_ToggleFilterActiveCommands = new ObservableCollection<NamedRelayCommand>();
					m_ToggleFilterActiveCommands.Add(new NamedRelayCommand(UIStrings.FilterActive, (_) => ExecuteToggleFilterActiveCommand(true), _ => CanExecuteToggleFilterActiveCommand(null)));
					m_ToggleFilterActiveCommands.Add(new NamedRelayCommand(UIStrings.FilterInactive, (_) => ExecuteToggleFilterActiveCommand(false), _ => CanExecuteToggleFilterActiveCommand(null)));
					m_ToggleFilterActiveCommands.Add(new NamedRelayCommand(UIStrings.FilterAll, (_) => ExecuteToggleFilterActiveCommand(null), _ => CanExecuteToggleFilterActiveCommand(null)));
				}
				return m_ToggleFilterActiveCommands;
			}
		}

		public Style ToggleFilterActiveStyle
		{
			get
			{
				if (ShowFilterActive.HasValue)
				{
					return JCCoreResource.Instance.Dictionary[ShowFilterActive.Value ? "FilterActiveButton" : "FilterInactiveButton"] as Style;
				}
				return JCCoreResource.Instance.Dictionary["FilterAllButton"] as Style;
			}
		}

		public string ToggleFilterActiveToolTip
		{
			get
			{
				if (ShowFilterActive.HasValue)
				{
					return ShowFilterActive.Value ? UIStrings.FilterActive : UIStrings.FilterInactive;
				}
				return UIStrings.FilterAll;
			}
		}

		/// <summary>
		/// The active/inactive drop-down button, bound to this view.
		/// </summary>
		protected FrameworkElement GetFilterActiveCommandButton()
		{
			JCDropDownButton button = new JCDropDownButton();
			button.SetBinding(JCDropDownButton.CommandProperty, new Binding("ToggleFilterActiveCommand"));
			button.SetBinding(JCDropDownButton.CommandListProperty, new Binding("ToggleFilterActiveCommands"));
			button.SetBinding(JCDropDownButton.ToolTipProperty, new Binding("ToggleFilterActiveToolTip"));
			button.SetBinding(JCDropDownButton.ButtonStyleProperty, new Binding("ToggleFilterActiveStyle"));
			button.SetBinding(JCDropDownButton.VisibilityProperty, new Binding("ToggleFilterActiveVisible"));
			button.SetBinding(JCDropDownButton.IsEnabledProperty, new Binding("IsLoading") { Converter = new JCNullOrEmptyConverter() });
			button.SetValue(JCDropDownButton.DropButtonStyleProperty, JCCoreResource.Instance.Dictionary["DropDownButton"] as Style);
			button.SetValue(JCDropDownButton.BorderThicknessProperty, new Thickness(0));
			button.DataContext = this;
			return button;
		}

		protected virtual void DoToggleFilterActive()
		{
		}

		/// <summary>
		/// null shows all, a bool sets active or inactive, any other value moves to the next state
		/// in the cycle (all, active, inactive); the view is then filtered again.
		/// </summary>
		public void ExecuteToggleFilterActiveCommand(object parameter)
		{
			if (parameter == null)
			{
				ShowFilterActive = null;
			}
			else if (parameter is bool)
			{
				ShowFilterActive = (bool)parameter;
			}
			else if (!ShowFilterActive.HasValue)
			{
				ShowFilterActive = true;
			}
			else if (ShowFilterActive == true)
			{
				ShowFilterActive = false;
			}
			else
			{
				ShowFilterActive = null;
			}

			DoToggleFilterActive();
			UpdateFilter();
		}

		private bool CanExecuteToggleFilterActiveCommand(string p)
		{
			return IsLoading == 0;
		}

		#endregion

		#region IDisposable

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				DetachCollection();
			}
		}

		#endregion
	}
}
