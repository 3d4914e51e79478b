using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// The filters offered on a list. Subclasses say which filters exist (GetAllFilters), which are
    /// shown first (GetDefaultFilters) and how to build one from its key (CreateFilter); this class
    /// joins their conditions into the query criteria and keeps the user's choice of filters in the
    /// user settings, under GetFiltersKey().
    /// </summary>
    public partial class FilterCollection : ObservableItemCollection<IFilter>
    {
        /// <summary>
        /// Key prefix of the classification filters, followed by the classification definition id.
        /// </summary>
        public const string c_ClassificationFilterPrefix = ClassificationFilter.ClassificationDefKeyPrefix;

        private Context m_Context;
        private bool m_IsSynchronized;

        public FilterCollection(Context context)
        {
            m_Context = context;
        }

        public Context Context
        {
            get { return m_Context; }
            set { m_Context = value; }
        }

        /// <summary>
        /// Selection given by the caller (e.g. a preset list); applied by Initialize and LoadFilters.
        /// </summary>
        public FilterCollectionSettings DefaultFilters { get; set; }

        /// <summary>
        /// True once the filters' matches were synchronized with the data.
        /// </summary>
        public bool IsSynchronized
        {
            get { return m_IsSynchronized; }
            protected set
            {
                if (m_IsSynchronized != value)
                {
                    m_IsSynchronized = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(IsSynchronized)));
                }
            }
        }

        #region Filters of the subclass

        /// <summary>
        /// Completes the collection from DefaultFilters: the filters it selects are added, its items
        /// selected and its open filters opened. Subclasses add their default filters first.
        /// </summary>
        public virtual void Initialize(bool loadItems = true)
        {
            ApplySettings(DefaultFilters, loadItems);
        }

        /// <summary>
        /// Builds the filter of a key; null when the key is unknown or the user may not use it.
        /// </summary>
        public virtual IFilter CreateFilter(string key, bool loadItems = true)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            return GetAllFilters(loadItems).FirstOrDefault(x => x.Key == key);
        }

        public virtual IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            return new List<IFilter>();
        }

        public virtual IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }

        /// <summary>
        /// Called after the subclass synchronized the filters' matches with the rows found for the
        /// search words and criteria.
        /// </summary>
        public virtual void SyncFilters(Context context, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            IsSynchronized = true;
        }

        #endregion

        /// <summary>
        /// A yes/no filter on a boolean column (item 0 is yes, item 1 no, as the collections make them).
        /// </summary>
        protected static BooleanArrayINFilter CreateYesNoFilter(string name, string key, Enum entity, Enum attribute, bool loadItems, string groupKey = null, string groupName = null)
        {
            var filter = new BooleanArrayINFilter(name, key, entity, attribute) { GroupKey = groupKey, GroupName = groupName };
            if (loadItems)
            {
                filter.Add(new FilterItem(0, CoreStrings.TxtYes, false));
                filter.Add(new FilterItem(1, CoreStrings.TxtNo, false));
            }
            return filter;
        }

        #region Criteria

        /// <summary>
        /// The conditions of all filters with an input, joined by AND; empty when none has one.
        /// </summary>
        public virtual Criteria ToCriteria()
        {
            Criteria criteria = new Criteria();
            foreach (IFilter filter in this.ToList())
            {
                criteria.Add(filter.ToCriteria(), Criteria.LogicalOperartors.And);
            }
            return criteria;
        }

        #endregion

        #region Saved filters

        /// <summary>
        /// Rebuilds the same filters with fresh items.
        /// </summary>
        public virtual void Reset(bool loadItems = true)
        {
            List<string> keys = this.Select(x => x.Key).ToList();
            Clear();
            foreach (string key in keys)
            {
                IFilter filter = CreateFilter(key, loadItems);
                if (filter != null)
                    Add(filter);
            }
            IsSynchronized = false;
        }

        /// <summary>
        /// Key of the user setting that holds this collection's saved filters.
        /// </summary>
        protected virtual string GetFiltersKey()
        {
            return GetType().FullName + ".Filters";
        }

        /// <summary>
        /// Adds the filters that the settings select, then selects their items and opens them.
        /// </summary>
        protected void ApplySettings(FilterCollectionSettings settings, bool loadItems)
        {
            if (settings == null)
                return;

            if (settings.SelectedFilters != null)
            {
                foreach (string key in settings.SelectedFilters)
                {
                    if (!this.Any(x => x.Key == key))
                    {
                        IFilter filter = CreateFilter(key, loadItems);
                        if (filter != null)
                            Add(filter);
                    }
                }
            }

            if (settings.MultiFilterItems != null)
            {
                foreach (MultiFilterSetting itemSetting in settings.MultiFilterItems)
                {
                    MultiFilter multiFilter = this.FirstOrDefault(x => x.Key == itemSetting.Key) as MultiFilter;
                    if (multiFilter == null || itemSetting.Items == null)
                        continue;

                    IEnumerable<FilterItem> items = multiFilter is TreeViewFilter treeViewFilter ? treeViewFilter.GetFlatItems() : multiFilter.Items;
                    foreach (MultiFilterItemSetting item in itemSetting.Items)
                    {
                        FilterItem filterItem = items.FirstOrDefault(x => x.Id == item.Id);
                        if (filterItem == null)
                        {
                            filterItem = multiFilter is TreeViewFilter ? new TreeViewFilterItem(item.Id, item.Name, item.IsExcluded) : new FilterItem(item.Id, item.Name, item.IsExcluded);
                            filterItem.HasMatches = true;
                            if (multiFilter is TreeViewFilter tree)
                                tree.Add((TreeViewFilterItem)filterItem, null);
                            else
                                multiFilter.Add(filterItem);
                        }
                        filterItem.IsExcluded = item.IsExcluded;
                        filterItem.IsSelected = true;
                    }
                }
            }

            if (settings.OpenFilters != null)
            {
                foreach (IFilter filter in this.Where(x => settings.OpenFilters.Contains(x.Key)))
                {
                    filter.IsOpen = true;
                }
            }
        }

        #endregion

    }
}
