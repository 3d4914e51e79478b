/*
 * Filter built from a tree of checkable items. The ids of selected items become a FilterForm,
 * HasValues reports whether anything is checked, and Clean unchecks every checked node. Opening
 * the filter, or assigning Items while it is open, expands every node. Changes in the Items
 * collection are re-raised as an Items property change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using OBVATO.Utilities;

namespace OBVATO.WebApi.Client
{
    public class TreeViewFilterViewModel : FilterViewModel
    {
        #region Properties
        #region Items

        private ObservableItemCollection<TreeViewFilterItemViewModel> m_Items;
        public ObservableItemCollection<TreeViewFilterItemViewModel> Items
        {
            get { return m_Items; }
            set
            {
                if (m_Items != value)
                {
                    if (m_Items != null)
                        m_Items.Changed -= m_Items_Changed;
                    m_Items = value;
                    if (m_Items != null)
                        m_Items.Changed += m_Items_Changed;
                    // Keeps the tree fully expanded when items are swapped in while the filter is
                    // open.
                    if (IsOpen && m_Items != null)
                        ExpendAll();
                    NotifyPropertyChanged("Items");
                }
            }
        }
        #endregion
        #region IsOpen

        public override bool IsOpen
        {
            get
            {
                return base.IsOpen;
            }
            set
            {
                // Expands whenever the value is set to true, whatever it was before; setting false
                // leaves expansion as it is.
                base.IsOpen = value;
                if (value)
                    ExpendAll();
            }
        }
        #endregion
        #endregion
        #region Public methods
        public override FilterForm GetFilterForm()
        {
            // The selection is walked twice, once for Values and once for Value. Ids appear in
            // pre-order: checked nodes with ids "3" and "7" give Values ["3","7"] and Value "3,7".
            return new FilterForm()
            {
                Key = this.Key,
                Values = this.GetSelectedItems()
                                .Select(x => x.Id)
                                .ToArray(),
                Value = string.Join(",", this.GetSelectedItems()
                                            .Select(x => x.Id)
                                            .ToArray())
            };
        }

        public List<TreeViewFilterItemViewModel> GetFlatItems()
        {
            var res = new List<TreeViewFilterItemViewModel>();
            // Same pre-order as the item-level walk, but root items are included too.
            foreach (TreeViewFilterItemViewModel item in this.Items.Cast<TreeViewFilterItemViewModel>())
            {
                res.Add(item);
                res.AddRange(item.GetFlatItems());
            }
            return res;
        }
        public List<TreeViewFilterItemViewModel> GetSelectedItems()
        {
            var res = new List<TreeViewFilterItemViewModel>();
            foreach (TreeViewFilterItemViewModel item in this.Items)
            {
                if (item.Checked)
                    res.Add(item);
                res.AddRange(item.GetSelectedItems());
            }
            return res;
        }
        /// <summary>
        /// Expands every node; each expansion also expands the node's ancestors, so the order of
        /// the loop does not matter.
        /// </summary>
        public void ExpendAll()
        {
            foreach (var item in this.GetFlatItems())
            {
                item.IsExpanded = true;
            }
        }
        #endregion

        #region Eventhandlers
        private void m_Items_Changed(object sender, EventArgs e)
        {
            NotifyPropertyChanged("Items");
        }
        #endregion

        #region FilterViewModel implementation

        public override bool HasValues()
        {
            // True when any root item, or any descendant of one, is checked; Items must be set.
            return this.Items.Any(x => x.HasInnerSelection || x.Checked);
        }
        public override void Clean()
        {
            // The list is built before unchecking starts, so changing Checked inside the loop does
            // not affect the iteration.
            foreach (TreeViewFilterItemViewModel column in this.GetSelectedItems())
                column.Checked = false;
        }
        #endregion
    }
}
