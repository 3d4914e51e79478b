/*
 * Node of a checkable tree used by a filter. Each node holds its children in an observable
 * collection and becomes the Parent of every child present when that collection is assigned. The
 * collection's Changed event is re-raised as a Children property change. Expanding a node also
 * expands its ancestors, and the flatten and selection helpers walk the subtree depth-first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using OBVATO.Utilities;

namespace OBVATO.WebApi.Client
{
    public class TreeViewFilterItemViewModel: JCBaseModel
    {
        #region Methods
        /// <summary>
        /// Pre-order walk: each child comes before its own descendants, and this node itself is
        /// excluded. Example: children A (with child A1) and B give A, A1, B. Children must not be
        /// null.
        /// </summary>
        public List<TreeViewFilterItemViewModel> GetFlatItems()
        {
            var res = new List<TreeViewFilterItemViewModel>();
            foreach (TreeViewFilterItemViewModel item in this.Children)
            {
                res.Add(item);
                res.AddRange(item.GetFlatItems());
            }
            return res;
        }
        /// <summary>
        /// Same pre-order walk, keeping only checked nodes; checked descendants of an unchecked
        /// node are still collected.
        /// </summary>
        public List<TreeViewFilterItemViewModel> GetSelectedItems()
        {
            var res = new List<TreeViewFilterItemViewModel>();
            foreach (TreeViewFilterItemViewModel item in this.Children)
            {
                if (item.Checked)
                    res.Add(item);
                res.AddRange(item.GetSelectedItems());
            }
            return res;
        }
        #endregion

        #region Properties
        #region Id
        public string Id { get; set; }
        #endregion
        #region Name
        public string Name { get; set; }
        #endregion
        #region HasMatches
        public string HasMatches { get; set; }
        #endregion
        #region Children
        private ObservableItemCollection<TreeViewFilterItemViewModel> m_Children;
        public ObservableItemCollection<TreeViewFilterItemViewModel> Children
        {
            get { return m_Children; }
            set
            {
                // The handler moves from the old collection to the new one, so the old collection
                // no longer notifies this node.
                if (m_Children != value)
                {
                    if (m_Children != null)
                        m_Children.Changed -= m_Children_Changed;
                    m_Children = value;
                    if (m_Children != null)
                    {
                        // Parent is set only for items present at assignment; items added to the
                        // collection later do not get their Parent set here.
                        foreach (TreeViewFilterItemViewModel item in m_Children)
                            item.Parent = this;
                        m_Children.Changed += m_Children_Changed;
                    }
                    NotifyPropertyChanged("Children");
                }
            }
        }
        #endregion
        #region Parent
        public TreeViewFilterItemViewModel Parent { get; set; }
        #endregion
        #region Checked
        private bool m_Checked = false;
        public bool Checked
        {
            get { return m_Checked; }
            set
            {
                if (m_Checked != value)
                {
                    m_Checked = value;
                    NotifyPropertyChanged("Checked");
                }
            }
        }
        #endregion

        #region IsExpanded
        private bool m_IsExpanded = false;
        public bool IsExpanded
        {
            get { return m_IsExpanded; }
            set
            {
                if (m_IsExpanded != value)
                {
                    m_IsExpanded = value;
                    // Setting true walks up the Parent chain, and each ancestor expands itself.
                    // The walk stops at the first ancestor that is already expanded, or at the
                    // root. Collapsing does not propagate.
                    if (m_IsExpanded && this.Parent != null)
                        this.Parent.IsExpanded = true;
                    NotifyPropertyChanged("IsExpanded");
                }
            }
        }
        #endregion

        #region HasInnerSelection
        /// <summary>
        /// Recursive: true when any descendant at any depth is checked; this node's own Checked
        /// does not count. Expects Children to be set.
        /// </summary>
        public bool HasInnerSelection
        {
            get
            {
                if (Children.Any())
                {
                    return Children.Any(x => x.HasInnerSelection || x.Checked);
                }
                return false;
            }
        }
        #endregion
        #endregion


        #region Eventhandlers
        /// <summary>
        /// Any change in the collection surfaces as a Children property change.
        /// </summary>
        private void m_Children_Changed(object sender, EventArgs e)
        {
            NotifyPropertyChanged("Children");
        }
        #endregion
    }
}
