using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Tree helpers for flattening, walking ancestors and applying search and custom filters.
    /// </summary>
    public static class ITreeviewItemModelExtensions
    {
        /// <summary>
        /// Gets all sub children.
        /// </summary>
        /// <param name="treeviewItem">The treeview item.</param>
        public static IList<Core.UI.ITreeviewItemModel> GetAllSubChildren(this Core.UI.ITreeviewItemModel treeviewItem)
        {
            // Depth-first pre-order: each child comes before its own descendants, e.g. A, A1, A2,
            // B.
            IList<Core.UI.ITreeviewItemModel> items = new List<Core.UI.ITreeviewItemModel>();
            foreach(Core.UI.ITreeviewItemModel item in treeviewItem.Children)
            {
                items.Add(item);
                if(item.Children.Count > 0)
                {
                    foreach(Core.UI.ITreeviewItemModel subItem in GetAllSubChildren(item))
                    {
                        items.Add(subItem);
                    }
                }
            }

            return items;
        }

        public static IList<Core.UI.ITreeviewItemModel> GetAllParentsUpToRoot(this Core.UI.ITreeviewItemModel treeviewItem)
        {
            IList<Core.UI.ITreeviewItemModel> list = new List<Core.UI.ITreeviewItemModel>();
            // Order is nearest parent first, root last; the root itself gives an empty list.
            for(Core.UI.ITreeviewItemModel parent = treeviewItem.Parent; parent != null; parent = parent.Parent)
            {
                list.Add(parent);
            }

            return list;
        }

        /// <summary>
        /// Updates the filter.
        /// </summary>
        /// <param name="treeviewItem">The treeview item.</param>
        public static bool UpdateFilter(this Core.UI.ITreeviewItemModel treeviewItem)
        {
            bool currentFilterStatus = treeviewItem.IsFilteredOut;
            treeviewItem.IsFilteredOut = !DataFilter(treeviewItem);

            return currentFilterStatus != treeviewItem.IsFilteredOut;
        }

        /// <summary>
        /// Checks if the filter is applicable.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>true if the entry is matching the filter, false otherwise</returns>
        private static bool DataFilter(Core.UI.ITreeviewItemModel model)
        {
            bool result = IsInSearchStrings(model);
            // Custom filters are evaluated only when the search text already matches.
            if(result == true)
            {
                result = CheckCustomFilters(model);
            }

            return result;
        }

        /// <summary>
        /// Determines whether [is in search strings] [the specified model].
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>
        ///   <c>true</c> if [is in search strings] [the specified model]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsInSearchStrings(Core.UI.ITreeviewItemModel model)
        {
            // Every non-empty search term must occur in the search string; e.g. terms "ab" and
            // "cd" against "abcd" match, "ab" and "x" do not.
            int filterCount = 0;
            int maxFilterCount = 0;
            // A null or empty Filter, or one holding only empty terms, leaves both counts at zero,
            // so the item matches.
            if(model.Filter != null && model.Filter.Length > 0)
            {
                for(int i = 0; i < model.Filter.Length; i++)
                {
                    if(!String.IsNullOrEmpty(model.Filter[i]))
                    {
                        // Diacritics are removed from the searched text only, not from the term,
                        // and the comparison ignores case under the current culture.
                        if(model.SearchString.RemoveDiatrics().IndexOf(model.Filter[i], StringComparison.CurrentCultureIgnoreCase) >= 0)
                        {
                            filterCount++;
                        }

                        maxFilterCount++;
                    }
                }
            }

            return filterCount == maxFilterCount;
        }

        /// <summary>
        /// Checks the custom filters.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        private static bool CheckCustomFilters(Core.UI.ITreeviewItemModel model)
        {
            // All filters that are set must accept the model; unset filters are ignored, and a
            // missing collection accepts everything.
            if(model.CustomFilters != null && model.CustomFilters.IsSet())
            {
                foreach(IJCFilter filter in model.CustomFilters)
                {
                    if(filter.IsSet() && filter.Filter(model) == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
