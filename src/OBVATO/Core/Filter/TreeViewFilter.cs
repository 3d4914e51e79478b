/*
 * Models a hierarchical multi-select filter whose items form a tree: top-level items sit in Items
 * and nested ones hang off each parent's Children. Items enter through Add, which rejects
 * duplicate ids, so every id in the tree is unique. SetHasMatches reads result data to flag which
 * nodes match and marks their ancestors as holding an inner match. It also drops selections on
 * nodes that no longer match. GetFlatItems gives the whole tree as one list, and the match,
 * selection and display-name logic is built on that list.
 */
namespace OBVATO.Core.Filter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using OBVATO.Core.DataAccess;
    using OBVATO.Utilities.Extensions;

    /// <summary>
    /// This filter is used for tag and organization filters. Items may have children. Search returns items whose children
    /// or or ancestors's have a match.
    /// </summary>
    public abstract class TreeViewFilter : MultiFilter
    {
        public TreeViewFilter(
            string name,
            string key,
            Enum entity,
            Enum attribute,
            bool allowEmptyItem,
            Enum attributeOnEmpty = null) : base(name, key, entity, attribute, allowEmptyItem, attributeOnEmpty)
        {
            // Sets the filter type string that identifies this kind of filter; it is a fixed value
            // for every tree view filter.
            m_FilterType = "TreeViewFilter";
        }

        /// <summary>
        /// Walks the top-level items in order, adding each one followed by the list from its own
        /// GetFlatItems, so a parent always comes before its nested entries.
        /// </summary>
        public List<TreeViewFilterItem> GetFlatItems()
        {
            List<TreeViewFilterItem> items = new List<TreeViewFilterItem>();

            foreach (var item in Items.Cast<TreeViewFilterItem>())
            {
                items.Add(item);
                items.AddRange(item.GetFlatItems());
            }

            return items;
        }

        /// <summary>
        /// An unselected top-level item is left out itself, but whatever its own GetSelectedItems
        /// returns is still collected.
        /// </summary>
        public override List<FilterItem> GetSelectedItems()
        {
            List<FilterItem> items = new List<FilterItem>();

            foreach (var item in Items.Cast<TreeViewFilterItem>())
            {
                if (item.IsSelected)
                {
                    items.Add(item);
                }

                items.AddRange(item.GetSelectedItems());
            }

            return items;
        }

        /// <summary>
        /// Add an item to this filter. Will tie item to parent item in its Children collection if parent is not null.
        /// </summary>
        /// <param name="item"> Item to add.</param>
        /// <param name="parent">Parent item.</param>
        /// <returns>True when item is added, false otherwise.</returns>
        public virtual bool Add(TreeViewFilterItem item, TreeViewFilterItem parent = null)
        {
            // Excluded items are refused outright when this filter does not allow exclusion.
            if (!this.CanExclude && item.IsExcluded)
            {
                return false;
            }

            // The id set rejects an id already added anywhere in the tree, whether at top level or
            // under a parent, and Add then returns false.
            if (m_itemIds.Add(item.Id))
            {
                if (parent == null)
                {
                    m_Items.Add(item);
                }
                else
                {
                    // Linking Parent here is what lets SetHasMatches climb from a matched node to
                    // its ancestors.
                    item.Parent = parent;
                    parent.Children.Add(item);
                }

                return true;
            }

            return false;
        }

        public override bool HasInput
        {
            get
            {
                return this.Items.Cast<TreeViewFilterItem>().Any(x => x.GetHasInput());
            }
        }

        /// <summary>
        /// Does nothing unless the old filter is also a tree view filter.
        /// </summary>
        public override void CopyAttributes(IFilter oldFilter)
        {
            if (oldFilter is TreeViewFilter)
            {
                TreeViewFilter oldTreeViewFilter = oldFilter as TreeViewFilter;
                IEnumerable<TreeViewFilterItem> newItems = Items.Cast<TreeViewFilterItem>();

                // Only top-level items of both filters are paired by Id; state for nested items is
                // carried only by each item's own CopyAttributes.
                foreach (TreeViewFilterItem filterItem in oldTreeViewFilter.Items)
                {
                    var item = newItems.FirstOrDefault(x => x.Id == filterItem.Id);
                    if (item != null)
                    {
                        item.IsSelected = filterItem.IsSelected;
                        item.HasMatches = filterItem.HasMatches;
                        item.HasInnerMatch = filterItem.HasInnerMatch;
                        item.IsExcluded = filterItem.IsExcluded;
                        item.Unselectable = filterItem.Unselectable;
                        item.CopyAttributes(filterItem);
                    }
                }
            }
        }

        /// <summary>
        /// True if any of the nodes has child with content.
        /// </summary>
        public override bool HasMatches
        {
            get
            {
                // Sums the top-level items that match and the count each returns from
                // GetHasMatchCount, then needs more than one. For example, a single matching item
                // and a count of zero gives 1, which returns false.
                int matches = 0;
                foreach (var item in this.Items.Cast<TreeViewFilterItem>())
                {
                    if (item.HasMatches)
                    {
                        matches++;
                    }

                    matches += item.GetHasMatchCount();
                }

                return matches > 1;
            }
        }

        /// <summary>
        /// Simple implementation that sets all items to same value.
        /// </summary>
        /// <param name="hasMatch">True to enable all items, otherwise false.</param>
        public override void SetHasMatches(bool hasMatch)
        {
            // Uses the flat list so every node at every depth gets the same match flag and loses
            // its selection.
            foreach (TreeViewFilterItem item in this.GetFlatItems())
            {
                item.HasMatches = hasMatch;
                item.IsSelected = false;
            }

            NotifyPropertyChanged("HasMatches");
        }

        /// <summary>
        /// Sets the match flags of the items from the values found in the results.
        /// </summary>
        /// <param name="results">Collection to set data.</param>
        public override void SetHasMatches(List<JCAttributeCollection> results)
        {
            if (results == null)
            {
                // With no results, each top-level item is reset and no match data is computed.
                foreach (var item in this.Items.Cast<TreeViewFilterItem>())
                {
                    item.Reset();
                }
            }
            else
            {
                // An alias, when set, takes the place of the attribute as the key into the
                // results.
                Enum key = AsAlias != null ? AsAlias : Attribute;
                List<TreeViewFilterItem> treeItems = this.GetFlatItems();
                // Every node starts as unmatched, keyed by id, so nodes the results never name
                // stay false.
                Dictionary<int, bool> nodeMatches = treeItems.ToDictionary(x => x.Id, x => false);
                int?[] nullableFieldValues = null;

                if (results.Any())
                {
                    // Only the first result row is read. Its value holds the list of ids, used
                    // only when it is a string array.
                    var firstValue = results.First()[key];
                    if (firstValue is string[])
                    {
                        nullableFieldValues = firstValue.CastTo<string[]>().ParseToNullableIntArray();
                    }
                }

                FilterItem empty = treeItems.FirstOrDefault(x => x is TreeViewEmptyFilterItem);

                if (nullableFieldValues != null && nullableFieldValues.Any())
                {
                    foreach (int? fieldValue in nullableFieldValues)
                    {
                        if (fieldValue.HasValue)
                        {
                            nodeMatches[fieldValue.Value] = true;
                        }
                        else if (this.AllowEmptyItem && empty != null)
                        {
                            nodeMatches[empty.Id] = true;
                        }
                    }
                }
                else if (this.AllowEmptyItem && empty != null)
                {
                    nodeMatches[empty.Id] = true;
                }

                // Reset Has Inner Match flag to make sure old state doesn't mess with count.
                foreach (TreeViewFilterItem item in treeItems)
                {
                    item.HasInnerMatch = false;
                }

                foreach (TreeViewFilterItem item in treeItems)
                {
                    item.HasMatches = nodeMatches[item.Id];
                    
                    if (item.HasMatches)
                    {
                        // Set HasMatch to all ancestors of the current node.
                        for (TreeViewFilterItem parent = item.Parent; parent != null && !parent.HasInnerMatch; parent = parent.Parent)
                        {
                            parent.HasInnerMatch = true;
                        }
                    }

                    // Deselect items that don't have matches. Do not use GetHasInput() as it processes input.
                    if (item.IsSelected && !item.HasMatches)
                    {
                        item.IsSelected = false;
                    }
                }
            }

            NotifyPropertyChanged("HasMatches");
        }

        public override string DetailedName
        {
            get
            {
                // Counts selected items across the tree against all nodes that match. Name "Tags"
                // with 2 selected of 5 matching gives "Tags (2/5)", and with none selected gives
                // "Tags (5)".
                int selectedCount = this.GetSelectedItems().Count;
                int itemCount = this.GetFlatItems().Count(x => x.HasMatches);

                if (itemCount > 0)
                {
                    return selectedCount > 0 ? string.Format("{0} ({1}/{2})", this.Name, selectedCount, itemCount) : string.Format("{0} ({1})", this.Name, itemCount);
                }

                // With no matching nodes, the plain name is shown and no counts appear.
                return this.Name;
            }
        }

        /// <summary>
        /// The base version returns null, so no empty-value criteria exist unless a subclass
        /// overrides this method.
        /// </summary>
        protected virtual ICriteria CreateEmptyCriteria(FilterItem firstItem)
        {
            return null;
        }
    }
}
