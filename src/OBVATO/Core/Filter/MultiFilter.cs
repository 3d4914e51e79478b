/*
 * Base for filters that offer a list of items to choose from and turn the choice into a query
 * condition through ToCriteria. Items live in an observable collection whose ids are mirrored in a
 * set, so duplicates are rejected. Each added item's property changes are forwarded as the
 * filter's own IsSelected and DetailedName notifications. SetHasMatches marks which items occur in
 * a result set and clears selections that no longer match, and CopyAttributes carries an older
 * filter's item state over by id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.Filter
{
    public abstract class MultiFilter : BaseFilter, IFilter, INotifyPropertyChanged
    {
        protected ObservableCollection<FilterItem> m_Items;
        private bool m_AllowEmptyItem;
        private string m_Key;
        protected string m_FilterType;
        private Enum m_Entity;
        private Enum m_Attribute;
        private Enum m_AttributeOnEmpty;
        /// <summary>
        /// Holds exactly the ids of m_Items as long as items go through Add, Remove and Clear.
        /// </summary>
        protected HashSet<int> m_itemIds; // Cache used to check for dublicates

        public abstract ICriteria ToCriteria();

        public MultiFilter(string name, string key, Enum entity, Enum attribute, bool allowEmptyItem, Enum attributeOnEmpty = null)
                : base(name)
        {
            m_AllowEmptyItem = allowEmptyItem;
            m_Items = new ObservableCollection<FilterItem>();
            // Subscribing here means every item added later, by any path, gets its change events
            // forwarded.
            m_Items.CollectionChanged += m_Items_CollectionChanged;
            m_itemIds = new HashSet<int>();
            m_Key = key;
            m_Entity = entity;
            m_Attribute = attribute;
            m_AttributeOnEmpty = attributeOnEmpty;
            m_FilterType = "MultiFilter";
        }

        /// <summary>
        /// For filters that build their own condition (no mapped attribute); they offer an empty item.
        /// </summary>
        public MultiFilter(string name, string key)
                : this(name, key, null, null, true)
        {
        }

        private void m_Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Triggered when something is added or remove to collection
            if (e.NewItems != null)
            {
                foreach (INotifyPropertyChanged item in e.NewItems)
                {
                    // Hooks each new item so its changes reach OnItemPropertyChanged; removed
                    // items are unhooked below.
                    item.PropertyChanged += OnItemPropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (INotifyPropertyChanged item in e.OldItems)
                {
                    item.PropertyChanged -= OnItemPropertyChanged;
                }
            }
        }
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // if item IsSelected changed call our own PropertyChanged event
            if (e.PropertyName == nameof(FilterItem.IsSelected))
            {
                NotifyPropertyChanged(e.PropertyName);
            }
            // DetailedName is refreshed on any item change, since its counts depend on IsSelected
            // and HasMatches.
            NotifyPropertyChanged(nameof(DetailedName));
        }
        public virtual List<FilterItem> GetSelectedItems()
        {
            return Items.Where(x => x.IsSelected).ToList<FilterItem>();
        }
        public virtual bool Add(FilterItem item)
        {
            // An excluded item is refused while CanExclude is false, and a duplicate id is refused
            // by the set; false reports either refusal.
            if (CanExclude == false && item.IsExcluded)
                return false;
            
            if (m_itemIds.Add(item.Id))
            {
                m_Items.Add(item);
                return true;
            }
            return false;
        }
        public virtual bool Remove(FilterItem item)
        {
            if (m_itemIds.Contains(item.Id))
            {
                m_itemIds.Remove(item.Id);
                return m_Items.Remove(item);
            }
            return false;
        }
        public virtual void Clear()
        {
            m_itemIds.Clear();
            m_Items.Clear();
        }

        public IEnumerable<FilterItem> Items => m_Items;
        public bool AllowEmptyItem => m_AllowEmptyItem;
        public bool IsEditable { get; set; }
        public int EditableItemClassId { get; set; }
        public string Key => m_Key;
        public string GroupKey { get; set; }
        public string GroupName { get; set; }
        public string FilterType => m_FilterType;
        public Enum Entity => m_Entity;
        public Enum Attribute => m_Attribute;
        public Enum AsAlias { get; set; }
        public string TableAlias { get; set; }
        public Litteral AttributeLitteral { get; set; }
        public string AttributeLitteralAlias { get; set; }
        public Enum AttributeOnEmpty => m_AttributeOnEmpty;
        public Enum AsAliasOnEmpty { get; set; }
        /// <summary>
        /// The name of the filter's empty item (the rows with no value); the common name when not set.
        /// </summary>
        public string EmptyFilterName { get; set; }
        /// <summary>
        /// Any selected item counts as input, the empty item included.
        /// </summary>
        public virtual bool HasInput => Items.Any(x => x.IsSelected);
        public bool CanExclude { get; set; }

        /// <summary>
        /// Only items present in both filters, matched by Id, take over the old selection, match,
        /// exclusion and unselectable flags; items found only in the old filter are ignored.
        /// </summary>
        public virtual void CopyAttributes(IFilter oldFilter)
        {
            if (oldFilter is MultiFilter)
            {
                foreach (FilterItem filterItem in (oldFilter as MultiFilter).Items)
                {
                    FilterItem item = Items.FirstOrDefault(x => x.Id == filterItem.Id);
                    if (item != null)
                    {
                        item.IsSelected = filterItem.IsSelected;
                        item.HasMatches = filterItem.HasMatches;
                        item.IsExcluded = filterItem.IsExcluded;
                        item.Unselectable = filterItem.Unselectable;
                    }
                }
            }
        }

        /// <summary>
        /// True only when at least two items match; a single matching item leaves it false.
        /// </summary>
        public virtual bool HasMatches => Items.Count(x => x.HasMatches) > 1;

        /// <summary>
        /// Marks all items as matching or as not matching, and clears every selection.
        /// </summary>
        public virtual void SetHasMatches(bool hasMatch)
        {
            foreach (FilterItem item in Items)
            {
                item.HasMatches = hasMatch;
                item.IsSelected = false;
            }

            NotifyPropertyChanged(nameof(HasMatches));
        }

        public virtual void SetHasMatches(List<JCAttributeCollection> results)
        {
            // Editable filters and missing results both clear every selection; editable filters
            // mark all items as matching, others mark none.
            if (results == null || IsEditable)
            {
                foreach (FilterItem item in Items)
                {
                    item.HasMatches = IsEditable;
                    item.IsSelected = false;
                }
            }
            else
            {
                var attribute = (AsAlias != null) ? AsAlias : Attribute;
                // ToDictionary relies on unique item ids, which Add keeps.
                var itemIds = Items.ToDictionary(x => x.Id, x => false);
                int?[] lhsList = null;
                if (results.Any())
                {
                    // Only the first row is read, and only a string[] value is parsed; any other
                    // type leaves the list null.
                    var sstr = results.First()[attribute];
                    if (sstr is string[])
                    {
                        lhsList = sstr.CastTo<string[]>().ParseToNullableIntArray();
                    }
                }
                FilterItem emptyFilterItem = Items.FirstOrDefault(x => x is EmptyFilterItem);
                if ((lhsList != null) && lhsList.Any())
                {
                    foreach (int? catId in lhsList)
                    {
                        // A null entry stands for rows without a value and marks the empty item
                        // when the filter allows one; ids that belong to no item only add unused
                        // keys.
                        if (catId.HasValue)
                            itemIds[catId.Value] = true;
                        else if (AllowEmptyItem && emptyFilterItem != null) // Take care of the emptyFilterItem.
                        {
                            itemIds[emptyFilterItem.Id] = true;
                        }
                    }
                }
                else if (AllowEmptyItem && emptyFilterItem != null) // Take care of the emptyFilterItem.
                {
                    // With no ids at all, the empty item matches.
                    itemIds[emptyFilterItem.Id] = true;
                }

                foreach (FilterItem item in Items)
                {
                    item.HasMatches = itemIds[item.Id];

                    // Deselecting here ensures no selection outlives a result set that no longer
                    // contains it.
                    if (item.IsSelected && !item.HasMatches)
                    {
                        item.IsSelected = false;
                    }
                }
            }

            NotifyPropertyChanged(nameof(HasMatches));
        }

        public virtual string DetailedName
        {
            get
            {
                // For example, Name "Status" with 2 selected of 5 matching items shows "Status
                // (2/5)", with none selected "Status (5)", and with no matches just "Status".
                int selected = Items.Count(x => x.IsSelected);
                int matches = Items.Count(x => x.HasMatches);
                if (matches > 0)
                {
                    return (selected > 0) ? $"{Name} ({selected}/{matches})" : $"{Name} ({matches})";
                }
                return Name;
            }
        }

        /// <summary>
        /// The default yields null, which Criteria.Add skips, so the empty item adds no condition
        /// unless a subclass overrides this.
        /// </summary>
        protected virtual ICriteria CreateEmptyCriteria(FilterItem firstItem)
        {
            return null;
        }
    }
}
