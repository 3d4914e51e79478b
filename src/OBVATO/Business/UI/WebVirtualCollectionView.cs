using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using OBVATO.Core;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.WebApi.Client;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Base of the lists whose items come from the web API rather than from the database: the
	/// list, toolbar and selection of the desktop lists, with the API client the items are read
	/// through and the filters the server describes (FilterViewModel). The user's choices in the
	/// editable multi filters are saved on the server at GetSaveFiltersURL.
	/// </summary>
	public abstract class WebVirtualCollectionView : JCVirtualCollectionView
	{
		private ObservableItemCollection<FilterViewModel> m_CustomFilters;
		private ICommand m_AddMultiFilterItemCommand;
		private ICommand m_SaveMultiFilterItemsCommand;
		private ICommand m_ManageFiltersCommand;

		protected WebVirtualCollectionView(WebAPIClient api, JCContainerManager containerManager = null)
			: base(null, null, containerManager)
		{
			API = api;
		}

		/// <summary>
		/// The client of the API the items are read and written through.
		/// </summary>
		public WebAPIClient API { get; set; }

		/// <summary>
		/// The filters of the list, as the server describes them.
		/// </summary>
		public new ObservableItemCollection<FilterViewModel> CustomFilters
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
		/// The address where the server keeps the user's filter settings of this list; null when the
		/// list keeps none.
		/// </summary>
		protected virtual string GetSaveFiltersURL()
		{
			return null;
		}

		#region Filter selection

		/// <summary>
		/// The items checked in the multi filters, as "Key:id,id" lines (JCCustomFilterSelections).
		/// </summary>
		public string GetSelectedFilters(ObservableItemCollection<FilterViewModel> filters)
		{
			var selections = new JCCustomFilterSelections();
			if (filters != null)
			{
				foreach (MultiFilterViewModel filter in filters.OfType<MultiFilterViewModel>())
				{
					if (filter.Items == null)
						continue;
					var ids = filter.Items.Where(x => x.Checked).Select(x => x.Id).ToList();
					if (ids.Count > 0)
						selections.Add(filter.Key, string.Join(",", ids));
				}
			}
			return selections.StringSettings;
		}

		/// <summary>
		/// Checks in the multi filters the items named by "Key:id,id" lines.
		/// </summary>
		public void SetSelectedFilters(string selectedFilters, ObservableItemCollection<FilterViewModel> filters)
		{
			if (string.IsNullOrEmpty(selectedFilters) || filters == null)
				return;

			var selections = new JCCustomFilterSelections();
			selections.StringSettings = selectedFilters;
			foreach (var selection in selections)
			{
				var filter = filters.OfType<MultiFilterViewModel>().FirstOrDefault(x => x.Key == selection.Filter);
				if (filter == null || filter.Items == null || string.IsNullOrEmpty(selection.Value))
					continue;

				var ids = new HashSet<string>(selection.Value.Split(',').Select(x => x.Trim()));
				foreach (var item in filter.Items)
				{
					if (ids.Contains(item.Id) || (item.StringId != null && ids.Contains(item.StringId)))
						item.Checked = true;
				}
			}
		}

		#endregion

		#region Multi filter items

		/// <summary>
		/// Adds items to an editable multi filter (e.g. actors chosen by the user).
		/// </summary>
		public new ICommand AddMultiFilterItemCommand
		{
			get
			{
				if (m_AddMultiFilterItemCommand == null)
					m_AddMultiFilterItemCommand = new RelayCommand(x => AddMultiFilterItem((MultiFilterViewModel)x), x => x is MultiFilterViewModel && ((MultiFilterViewModel)x).IsEditable && IsLoading == 0);
				return m_AddMultiFilterItemCommand;
			}
		}

		/// <summary>
		/// Saves on the server the items of the editable multi filters, then reads the rows again.
		/// </summary>
		public new ICommand SaveMultiFilterItemsCommand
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
		protected virtual void AddMultiFilterItem(MultiFilterViewModel filter)
		{
		}

		private void ExecuteSaveMultiFilterItems()
		{
			string url = GetSaveFiltersURL();
			if (!string.IsNullOrEmpty(url) && API != null)
			{
				var form = new SaveFiltersForm
				{
					MultiFilterItems = CustomFilters.OfType<MultiFilterViewModel>()
						.Where(x => x.IsEditable && x.Items != null)
						.Select(x => new MultiFilterSetting
						{
							Key = x.Key,
							Items = x.Items.Select(y => new MultiFilterItemSetting { Id = int.TryParse(y.Id, out int id) ? id : 0, Name = y.Name }).ToArray()
						}).ToList()
				};
				ATList.SaveFilterParams(API, url, form);
			}
			UpdateFilter();
		}

		/// <summary>
		/// Lets the user choose the filters shown and opened (kept on the server), then reads the
		/// rows again.
		/// </summary>
		public ICommand ManageFiltersCommand
		{
			get
			{
				if (m_ManageFiltersCommand == null)
				{
					m_ManageFiltersCommand = new RelayCommand(x =>
					{
						if (new WebManageFiltersView(API, GetSaveFiltersURL()).ShowDialog())
							UpdateFilter();
					}, x => API != null && !string.IsNullOrEmpty(GetSaveFiltersURL()) && IsLoading == 0);
				}
				return m_ManageFiltersCommand;
			}
		}

		#endregion
	}
}
