using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Base of the list filters of a collection view: the distinct values that the items give
	/// (GetValue) become entries the user checks; an item passes when DoFilter finds it among the
	/// checked values. With nothing checked the filter is not set and every item passes.
	/// </summary>
	public abstract class JCFilter : JCCoreView, IJCFilter
	{
		public delegate string GetNameFunc();

		private string m_Name;
		private GetNameFunc m_NameFunc;
		private ObservableCollection<JCFilterItem> m_Items;
		/// <summary>
		/// Values to check when their entries appear (SelectedValues set before the items are built).
		/// </summary>
		private HashSet<string> m_PendingSelection = new HashSet<string>();
		private bool m_Notifying;

		/// <summary>
		/// The entries by value, filled while the items are read.
		/// </summary>
		protected Dictionary<string, JCFilterItem> m_ItemsLookup = new Dictionary<string, JCFilterItem>();

		/// <summary>
		/// The values of the checked entries.
		/// </summary>
		protected HashSet<string> m_CheckedLookup = new HashSet<string>();

		protected JCFilter()
			: base(null, null)
		{
			m_Items = new ObservableCollection<JCFilterItem>();
			m_Items.CollectionChanged += Items_CollectionChanged;
		}

		#region Properties

		public virtual string Name
		{
			get { return m_Name; }
			set
			{
				if (m_Name != value)
				{
					m_Name = value;
					NotifyPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// The key under which the selection is saved: the name in the current culture.
		/// </summary>
		public virtual string Key
		{
			get { return GetCurrentCultureName(); }
		}

		/// <summary>
		/// Gives the name in the current culture, for filters whose name is a resource.
		/// </summary>
		public GetNameFunc NameFunc
		{
			get { return m_NameFunc; }
			set { m_NameFunc = value; }
		}

		public ObservableCollection<JCFilterItem> Items
		{
			get { return m_Items; }
		}

		/// <summary>
		/// When true, items without a value add no entry.
		/// </summary>
		public bool ExcludeEmptyItem { get; set; }

		/// <summary>
		/// The checked values joined by semicolons; setting it checks the entries of those values,
		/// now or when they are built.
		/// </summary>
		public virtual string SelectedValues
		{
			get { return string.Join(";", Items.Where(x => x.Checked).Select(x => x.Value)); }
			set
			{
				var values = string.IsNullOrEmpty(value) ? new string[0] : value.Split(';');
				m_PendingSelection = new HashSet<string>(values);
				m_Notifying = true;
				try
				{
					foreach (var item in Items)
					{
						item.Checked = m_PendingSelection.Contains(item.Value);
					}
				}
				finally
				{
					m_Notifying = false;
				}
				NotifyFilterChanged();
			}
		}

		#endregion

		#region IJCFilter

		public virtual string GetCurrentCultureName()
		{
			if (NameFunc != null)
			{
				return NameFunc();
			}
			return Name;
		}

		public bool IsSet()
		{
			return m_CheckedLookup.Count > 0;
		}

		public bool Filter(object item)
		{
			if (!IsSet())
			{
				return true;
			}
			return DoFilter(item);
		}

		/// <summary>
		/// Unchecks every entry, so the filter lets every item pass.
		/// </summary>
		public virtual void Clean()
		{
			m_PendingSelection.Clear();
			if (Items.Any(x => x.Checked))
			{
				m_Notifying = true;
				try
				{
					foreach (var item in Items)
					{
						item.Checked = false;
					}
				}
				finally
				{
					m_Notifying = false;
				}
				NotifyFilterChanged();
			}
		}

		/// <summary>
		/// Rebuilds the entries from the items of the list, keeping the checked state of the values
		/// still present and the count of each value. Runs on the calling thread.
		/// </summary>
		public virtual System.Threading.Tasks.Task BuildCustomFilters(IEnumerable l)
		{
			var lookup = new Dictionary<string, JCFilterItem>();
			if (l != null)
			{
				foreach (var item in l)
				{
					Add(item, lookup);
				}
			}

			foreach (var entry in lookup.Values)
			{
				JCFilterItem existing;
				if (m_ItemsLookup.TryGetValue(entry.Value, out existing))
				{
					entry.Checked = existing.Checked;
				}
				else if (m_PendingSelection.Contains(entry.Value))
				{
					entry.Checked = true;
				}
			}

			m_Notifying = true;
			try
			{
				m_ItemsLookup = lookup;
				Items.Clear();
				foreach (var entry in lookup.Values.OrderBy(x => x.Label, StringComparer.CurrentCultureIgnoreCase))
				{
					Items.Add(entry);
				}
			}
			finally
			{
				m_Notifying = false;
			}
			m_CheckedLookup = new HashSet<string>(Items.Where(x => x.Checked).Select(x => x.Value));
			NotifyPropertyChanged("Items");
			return System.Threading.Tasks.Task.FromResult(true);
		}

		public event EventHandler FilterChanged;

		#endregion

		#region Building

		/// <summary>
		/// Adds the entry of the item's value to the lookup; a collection value adds one entry per
		/// element.
		/// </summary>
		public virtual void Add(object item, Dictionary<string, JCFilterItem> lookup)
		{
			object value = GetValue(item);
			if (value is ICollection && !(value is string))
			{
				var values = (ICollection)value;
				if (values.Count == 0)
				{
					AddFilterItem(item, string.Empty, lookup);
				}
				foreach (var element in values)
				{
					if (element != null)
					{
						AddFilterItem(item, element.ToString(), lookup);
					}
				}
			}
			else
			{
				AddFilterItem(item, value == null ? string.Empty : value.ToString(), lookup);
			}
		}

		/// <summary>
		/// Counts one more item for the value, creating its entry the first time.
		/// </summary>
		protected virtual void AddFilterItem(object item, string value, Dictionary<string, JCFilterItem> lookup, object associatedObject = null)
		{
			if (ExcludeEmptyItem && string.IsNullOrEmpty(value))
				return;

			JCFilterItem filterItem;
			if (lookup.TryGetValue(value, out filterItem))
			{
				filterItem.Count++;
				return;
			}

			lookup[value] = new JCFilterItem()
			{
				Label = GetLabel(item, value),
				Value = value,
				Count = 1,
				AssociatedObject = associatedObject,
				Checked = m_PendingSelection.Contains(value)
			};
		}

		/// <summary>
		/// The text shown for a value; an empty value is shown as the empty entry.
		/// </summary>
		public virtual string GetLabel(object item, string value)
		{
			if (string.IsNullOrEmpty(value))
				return CoreStrings.EmptyFilterItemName;
			return value;
		}

		/// <summary>
		/// Removes the entry (and, for a tree entry, its children) from the filter.
		/// </summary>
		protected void RemoveItems(JCFilterItem item)
		{
			var treeItem = item as JCTreeViewFilterItem;
			if (treeItem != null)
			{
				foreach (var child in treeItem.Children.ToList())
				{
					RemoveItems(child);
				}
				if (treeItem.Parent != null)
				{
					treeItem.Parent.Children.Remove(treeItem);
				}
			}
			Items.Remove(item);
			if (item.Value != null)
			{
				m_ItemsLookup.Remove(item.Value);
			}
		}

		protected abstract bool DoFilter(object item);

		protected abstract object GetValue(object item);

		#endregion

		#region Notification

		private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
				foreach (INotifyPropertyChanged item in e.OldItems)
					item.PropertyChanged -= Item_PropertyChanged;
			if (e.NewItems != null)
				foreach (INotifyPropertyChanged item in e.NewItems)
					item.PropertyChanged += Item_PropertyChanged;
		}

		private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Checked" && !m_Notifying)
			{
				NotifyFilterChanged();
			}
		}

		/// <summary>
		/// Takes the checked entries as the selection and tells the view to filter again.
		/// </summary>
		protected virtual void NotifyFilterChanged()
		{
			m_CheckedLookup = new HashSet<string>(Items.Where(x => x.Checked).Select(x => x.Value));
			DoNotifyFilterChanged();
		}

		protected void DoNotifyFilterChanged()
		{
			NotifyPropertyChanged("SelectedValues");
			EventHandler handler = FilterChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		#endregion
	}
}
