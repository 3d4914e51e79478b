/*
 * Filter item that forms a tree: each node owns an observable Children list, and change events
 * from children bubble up so a parent hears of a selection anywhere below it. Recursive helpers
 * flatten the tree, collect selected or matching nodes, test for input, copy flags from an older
 * tree by Id and reset flags. Parent is not set when a child is added to Children, so whoever
 * builds the tree must assign it for expansion to reach ancestors.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Filter item that can hold information for a tree
    /// </summary>
    public class TreeViewFilterItem : FilterItem
    {
        #region Attributes

        /// <summary>
        /// Created in the constructor and never replaced, so the CollectionChanged handler stays
        /// attached for the item's life.
        /// </summary>
        ObservableCollection<TreeViewFilterItem> m_Children;

        bool m_HasInnerMatch = false;

        bool m_IsExpanded = false;

        #endregion

        #region Constructors

        public TreeViewFilterItem(int id, string name, bool isExclusion = false)
            : base(id, name, isExclusion)
        {
            m_Children = new ObservableCollection<TreeViewFilterItem>();
            m_Children.CollectionChanged += new NotifyCollectionChangedEventHandler(m_Children_CollectionChanged);
        }

        #endregion

        #region Properties

        public TreeViewFilterItem Parent { get; set; }

        public ObservableCollection<TreeViewFilterItem> Children
        {
            get { return m_Children; }
        }

        public bool HasInnerMatch
        {
            get { return m_HasInnerMatch; }
            set
            {
                if (m_HasInnerMatch != value)
                {
                    m_HasInnerMatch = value;
                    NotifyPropertyChanged("HasInnerMatch");
                }
            }
        }

        public bool HasInnerSelection
        {
            get
            {
                // True when any descendant, at any depth, is selected; the node's own IsSelected
                // does not count.
                if (Children.Any())
                {
                    return Children.Any(x => x.HasInnerSelection || x.IsSelected);
                }

                return false;
            }
        }

        public bool IsExpanded
        {
            get { return m_IsExpanded; }
            set
            {
                if (m_IsExpanded != value)
                {
                    m_IsExpanded = value;

                    // Expanding a node expands every ancestor through the Parent chain; collapsing
                    // affects neither ancestors nor children.
                    if (m_IsExpanded && Parent != null)
                        Parent.IsExpanded = true;

                    NotifyPropertyChanged("IsExpanded");
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Get a flat list of all descendants
        /// </summary>
        /// <returns></returns>
        public List<TreeViewFilterItem> GetFlatItems()
        {
            // Depth-first, with each child before its own descendants, excluding this node. For A
            // with children B (which has child C) and D, A returns B, C, D.
            var result = new List<TreeViewFilterItem>();

            foreach (TreeViewFilterItem item in Children)
            {
                result.Add(item);
                result.AddRange(item.GetFlatItems());
            }
            return result;
        }

        /// <summary>
        /// Get the selected child items
        /// </summary>
        /// <returns></returns>
        public List<TreeViewFilterItem> GetSelectedItems()
        {
            var result = new List<TreeViewFilterItem>();

            // Descends into unselected children too, so a selected grandchild under an unselected
            // child is still returned.
            foreach (TreeViewFilterItem item in Children)
            {
                if (item.IsSelected)
                {
                    result.Add(item);
                }
                result.AddRange(item.GetSelectedItems());
            }
            return result;
        }

        public int GetHasMatchCount()
        {
            var result = 0;

            // Counts matching descendants only; this node's own HasMatches is not included.
            foreach (TreeViewFilterItem item in Children)
            {
                if (item.HasMatches)
                {
                    result++;
                }
                result += item.GetHasMatchCount();
            }
            return result;
        }

        public bool GetHasInput()
        {
            // Otherwise searches the descendants, returning true at the first selected one.
            if (!IsSelected)//If a filter is checked all children are selected so hasinput is true
                return this.Children.Any(x => x.GetHasInput());

            return true;
        }

        public void CopyAttributes(TreeViewFilterItem oldFilterItem)
        {
            foreach (TreeViewFilterItem filterItem in oldFilterItem.Children)
            {
                // Children are paired by Id, level by level. Old children without a match, and new
                // ones absent from the old tree, are left untouched, and recursion only follows
                // matched pairs; IsExpanded is not copied.
                TreeViewFilterItem matchingItem = Children.FirstOrDefault(x => x.Id == filterItem.Id);

                if (matchingItem != null)
                {
                    matchingItem.IsSelected = filterItem.IsSelected;
                    matchingItem.HasMatches = filterItem.HasMatches;
                    matchingItem.HasInnerMatch = filterItem.HasInnerMatch;
                    matchingItem.IsExcluded = filterItem.IsExcluded;
                    matchingItem.Unselectable = filterItem.Unselectable;

                    matchingItem.CopyAttributes(filterItem);
                }
            }
        }

        /// <summary>
        /// Reset the item to its default selection
        /// </summary>
        public void Reset()
        {
            // Only the selection and match flags are cleared; IsExcluded, Unselectable and
            // IsExpanded keep their values.
            this.IsSelected = false;
            this.HasMatches = false;
            this.HasInnerMatch = false;

            foreach (TreeViewFilterItem child in this.Children)
            {
                child.Reset();
            }
        }

        #endregion

        #region Events Methods

        void m_Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                // Subscribing on add and unsubscribing on remove keeps one handler per current
                // child.
                foreach (INotifyPropertyChanged item in e.NewItems)
                    item.PropertyChanged += new PropertyChangedEventHandler(OnItemPropertyChanged);
            }

            if (e.OldItems != null)
            {
                foreach (INotifyPropertyChanged item in e.OldItems)
                    item.PropertyChanged -= OnItemPropertyChanged;
            }
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelected")
            {
                // Expanding here also expands every ancestor. Raising IsSelected again makes the
                // grandparent's handler run too, so the notice climbs to the root.
                IsExpanded = true;
                NotifyPropertyChanged("HasInnerSelection");
                NotifyPropertyChanged(e.PropertyName);
            }
            // Raised for any child property change, so it also climbs the tree through each
            // ancestor's handler.
            NotifyPropertyChanged("Name");
        }
        #endregion
    }

    /// <summary>
    /// Empty filter item that can hold information for a tree
    /// </summary>
    public class TreeViewEmptyFilterItem : TreeViewFilterItem
    {
        #region Constructors

        /// <summary>
        /// Adds nothing of its own; only the type differs, and isExclusion keeps its default of
        /// false.
        /// </summary>
        public TreeViewEmptyFilterItem(int id, string name)
            : base(id, name)
        {
        }

        #endregion Constructors
    }
}
