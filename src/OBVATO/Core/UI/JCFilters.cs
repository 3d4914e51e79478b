using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// The custom filters of a view; FilterChanged is raised when the selection of any of them
	/// changes.
	/// </summary>
	public class JCFilters : ObservableCollection<IJCFilter>
	{
		public event EventHandler FilterChanged;

		/// <summary>
		/// True when at least one filter has a selection.
		/// </summary>
		public bool IsSet()
		{
			return this.Any(x => x.IsSet());
		}

		/// <summary>
		/// True when the item passes every filter that is set.
		/// </summary>
		public bool Filter(object item)
		{
			foreach (var filter in this)
			{
				if (filter.IsSet() && !filter.Filter(item))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Clears the selection of every filter.
		/// </summary>
		public void Clean()
		{
			foreach (var filter in this.ToList())
			{
				filter.Clean();
			}
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
				foreach (IJCFilter filter in e.OldItems)
					filter.FilterChanged -= Filter_FilterChanged;
			if (e.NewItems != null)
				foreach (IJCFilter filter in e.NewItems)
					filter.FilterChanged += Filter_FilterChanged;
			base.OnCollectionChanged(e);
		}

		protected override void ClearItems()
		{
			foreach (var filter in this)
			{
				filter.FilterChanged -= Filter_FilterChanged;
			}
			base.ClearItems();
		}

		private void Filter_FilterChanged(object sender, EventArgs e)
		{
			EventHandler handler = FilterChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}
	}
}
