/*
 * Restores a saved filter state onto a FilterCollection. FilterParams carries that state as a
 * selection list and a black list of FilterSelectionParams entries, each naming a filter by Key
 * and optionally listing FilterSelectionItemParams items. UpdateSelection first removes
 * black-listed filters or items, then applies each selection entry according to the filter's type.
 * Multi filters get items selected or added, date range filters get bounds, and int single filters
 * get a parsed value. The collection is changed in place, so the caller's FilterCollection holds
 * the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Holds one saved filter state; UpdateSelection reads only Selection and BlackList, not
    /// SystemId or TextSearch.
    /// </summary>
    public class FilterParams
    {

        #region Properties

        public int SystemId { get; set; }

        public string TextSearch { get; set; }

        /// <summary>
        /// Entries are matched to filters by Key, and an entry whose key has no filter in the
        /// collection is skipped.
        /// </summary>
        public IEnumerable<FilterSelectionParams> Selection { get; set; }

        /// <summary>
        /// An entry with no items, or one whose filter is not a MultiFilter, removes the whole
        /// filter from the collection.
        /// </summary>
        public IEnumerable<FilterSelectionParams> BlackList { get; set; }

        

        #endregion

        #region Methods
        /// <summary>
        /// Restores a saved state: the black list is applied first, so a later selection cannot
        /// bring back a removed filter.
        /// </summary>
        public void UpdateSelection(FilterCollection filters, bool BDFiltersSynchronized)
        {
            #region TratmentBlackList
            if (BlackList != null)
            {
                foreach (FilterSelectionParams removedFilter in BlackList)
                {
                    // Only the first filter with a matching Key is touched, so a duplicate key in
                    // the collection leaves the later filters as they are.
                    IFilter filter = filters.FirstOrDefault(x => x.Key == removedFilter.Key);
                    if (filter != null)
                    {
                        // With listed items only those are removed from a multi filter; otherwise
                        // the whole filter goes.
                        if (removedFilter.FilterItems != null && removedFilter.FilterItems.Any() && filter is MultiFilter)
                        {
                            MultiFilter multiFilter = filter as MultiFilter;
                            // Listed items that the filter does not contain are ignored rather
                            // than treated as errors.
                            foreach (FilterSelectionItemParams removedFilterItem in removedFilter.FilterItems)
                            {
                                // Items with a StringId match on it, the rest on the numeric Id.
                                FilterItem filterItem = multiFilter.Items.FirstOrDefault(x => string.IsNullOrEmpty(x.StringId) ? x.Id == removedFilterItem.Id : x.StringId == removedFilterItem.StringId);
                                if (filterItem != null)
                                {
                                    multiFilter.Remove(filterItem);
                                }
                            }
                        }
                        else
                        {
                            // This branch also runs when items are listed but the filter is not a
                            // MultiFilter, so the filter is dropped as a whole.
                            filters.Remove(filter);
                        }
                    }
                }
            }
            #endregion

            #region TratmentInitialSelection

            if (Selection != null)
            {
                foreach (FilterSelectionParams selection in Selection)
                {
                    IFilter filter = filters.FirstOrDefault(x => x.Key == selection.Key);

                    if (filter != null)
                    {
                        // Types are tried in order: MultiFilter, DateTime range, then
                        // SingleFilter<int>; a filter of any other type is left unchanged.
                        if (filter is MultiFilter)
                        {
                            // Holds the saved items still waiting to be matched against the
                            // filter's own items.
                            List<FilterItem> optionalAddedFilterItems = new List<FilterItem>();

                            //Optional added filter item 
                            if (selection.FilterItems != null)
                            {
                                foreach (FilterSelectionItemParams item in selection.FilterItems)
                                {
                                    if (string.IsNullOrEmpty(item.StringId))
                                    {
                                        // A saved item with no StringId is rebuilt by numeric Id,
                                        // otherwise by StringId.
                                        optionalAddedFilterItems.Add(new FilterItem(item.Id, item.Name, item.IsExcluded));
                                    }
                                    else
                                    {
                                        optionalAddedFilterItems.Add(new FilterItem(item.StringId, item.Name, item.IsExcluded));
                                    }
                                }
                            }

                            MultiFilter multiFilter = filter as MultiFilter;
                            var baseItems = multiFilter.Items;

                            // Tree filters are walked flat so nested items can be selected too.
                            if (multiFilter is TreeViewFilter)
                                baseItems = ((TreeViewFilter)multiFilter).GetFlatItems();

                            // Example: saved items {Id 3} and {StringId "a"} with a filter holding
                            // only Id 3. Item 3 is selected and leaves the list, so {StringId "a"}
                            // alone remains for the add step.
                            foreach (FilterItem filteritem in baseItems)
                            {
                                // Without database sync no match counts exist yet, so every item
                                // is marked as matching.
                                if (!BDFiltersSynchronized)
                                {
                                    //If there is a default filter set hasmatch
                                    filteritem.HasMatches = true;
                                }

                                // Items with a StringId match on it, the rest on the numeric Id.
                                FilterItem addedFilterItem = optionalAddedFilterItems.FirstOrDefault(x => string.IsNullOrEmpty(filteritem.StringId) ? x.Id == filteritem.Id : x.StringId == filteritem.StringId);
                                if (addedFilterItem != null)
                                {
                                    //If the filter is is part of the initial selection select it
                                    filteritem.HasMatches = true;
                                    // Items missing from the saved selection keep their current
                                    // IsSelected, as this method never clears a selection.
                                    filteritem.IsSelected = true;
                                    // The exclusion flag comes from the saved item, so a restored
                                    // item can be selected as excluded.
                                    filteritem.IsExcluded = addedFilterItem.IsExcluded;

                                    // Found items are removed so that only unknown saved items are
                                    // left to be added below.
                                    optionalAddedFilterItems.Remove(addedFilterItem);
                                }
                            }

                            // Unknown saved items are added, selected, only when not synchronized
                            // with the database.
                            if (!BDFiltersSynchronized)
                            {
                                // For a tree, unknown items go in through TreeViewFilter.Add as
                                // TreeViewFilterItem objects, so they match the tree's own item
                                // type.
                                if (multiFilter is TreeViewFilter)
                                {
                                    foreach (FilterItem optionalfilter in optionalAddedFilterItems)
                                    {
                                        ((TreeViewFilter)multiFilter).Add(new TreeViewFilterItem(optionalfilter.Id, optionalfilter.Name)
                                        {
                                            StringId = optionalfilter.StringId,
                                            HasMatches = true,
                                            IsSelected = true,
                                            IsExcluded = optionalfilter.IsExcluded
                                        });
                                    }
                                }
                                else
                                {
                                    foreach (FilterItem optionalfilter in optionalAddedFilterItems)
                                    {
                                        // The new item copies Id, Name, StringId and IsExcluded
                                        // from the saved item and is marked as matching, so it
                                        // shows up as an active choice.
                                        multiFilter.Add(new FilterItem(optionalfilter.Id, optionalfilter.Name)
                                        {
                                            StringId = optionalfilter.StringId,
                                            HasMatches = true,
                                            IsSelected = true,
                                            IsExcluded = optionalfilter.IsExcluded
                                        });
                                    }
                                }
                            }
                        }
                        else if (filter is IDateRangeFilter<DateTime>)
                        {
                            (filter as IDateRangeFilter<DateTime>).Min = selection.Min as DateTime?;
                            (filter as IDateRangeFilter<DateTime>).Max = selection.Max as DateTime?;
                            (filter as IDateRangeFilter<DateTime>).SetHasMatches(null);
                        }
                        else if (filter is SingleFilter<int>)
                        {
                            SingleFilter<int> singleFilter = filter as SingleFilter<int>;

                            // An unreadable value becomes 0, as TryParse leaves 0 on failure.
                            int parsed = 0;
                            int.TryParse(selection.Value, out parsed);
                            // For example, "12" sets 12, while null or "abc" sets 0.
                            singleFilter.Value = parsed;
                        }
                    }
                }
            }
            #endregion
        }
        #endregion
    }

    /// <summary>
    /// Describes one filter by Key. Value is read only for int single filters, Min and Max only for
    /// DateTime range filters, and FilterItems for multi filters and for item-level black listing.
    /// </summary>
    public class FilterSelectionParams
    {
        #region Properties

        public string Key { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Min and Max must hold boxed DateTime values; any other object becomes null through the
        /// "as DateTime?" cast and so clears that bound.
        /// </summary>
        public object Min { get; set; }

        public object Max { get; set; }

        public IEnumerable<FilterSelectionItemParams> FilterItems { get; set; }

        #endregion
    }

    /// <summary>
    /// Describes one saved item of a multi filter.
    /// </summary>
    public class FilterSelectionItemParams
    {
        #region Properties

        public int Id { get; set; }

        /// <summary>
        /// When null or empty, matching and rebuilding fall back to Id; otherwise StringId is used.
        /// </summary>
        public string StringId { get; set; }

        public string Name { get; set; }

        public bool IsExcluded { get; set; }

        #endregion
    }
}
