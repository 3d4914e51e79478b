/*
 * Node of a filter tree: each item holds a parent link and an observable list of children, and
 * listens to property changes of every child added to that list. When a child's Checked changes,
 * the node expands, which also expands its ancestors through IsExpanded. It then re-raises Checked
 * and HasInnerSelection, so the same reaction climbs to the root. Recursive helpers flatten the
 * subtree, collect checked descendants, merge children from another node by label, and reset
 * checks and counts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace OBVATO.Core.UI
{
  public class JCTreeViewFilterItem : JCFilterItem
  {
    public JCTreeViewFilterItem Parent { get; set; }

    ObservableCollection<JCTreeViewFilterItem> m_Children;
    public ObservableCollection<JCTreeViewFilterItem> Children
    {
      get { return m_Children; }
    }

    public Boolean HasInnerSelection
    {
      get
      {
        // Looks at descendants only, so the node's own Checked does not count; a node without
        // children returns false.
        if (Children.Any())
          return Children.Any(x => x.HasInnerSelection || x.Checked);
        return false;
      }
    }

    private bool m_IsExpanded = false;
    public bool IsExpanded
    {
      get { return m_IsExpanded; }
      set
      {
        if (m_IsExpanded != value)
        {
          m_IsExpanded = value;
          // Expanding a node expands its whole chain of ancestors; collapsing does not propagate.
          if (m_IsExpanded && Parent != null)
            Parent.IsExpanded = true;
          NotifyPropertyChanged("IsExpanded");
        }
      }
    }

    public JCTreeViewFilterItem()
    {
      m_Children = new ObservableCollection<JCTreeViewFilterItem>();
      m_Children.CollectionChanged += m_Children_CollectionChanged;
    }

    void m_Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Handlers are attached to children as they are added and detached as they are removed, so
      // changes of listed children reach this node.
      if (e.NewItems != null)
        foreach (System.ComponentModel.INotifyPropertyChanged i in e.NewItems)
          i.PropertyChanged += OnItemPropertyChanged;
      if (e.OldItems != null)
        foreach (System.ComponentModel.INotifyPropertyChanged i in e.OldItems)
          i.PropertyChanged -= OnItemPropertyChanged;
    }

    public List<JCTreeViewFilterItem> GetFlatItems()
    {
      List<JCTreeViewFilterItem> lookup = new List<JCTreeViewFilterItem>();
      // Depth-first: each child is followed by its own descendants, and the node itself is not
      // included.
      foreach (JCTreeViewFilterItem item in Children)
      {
        lookup.Add(item);
        lookup.AddRange(item.GetFlatItems());
      }
      return lookup;
    }

    public List<JCTreeViewFilterItem> GetSelectedItems()
    {
      List<JCTreeViewFilterItem> lookup = new List<JCTreeViewFilterItem>();
      foreach (JCTreeViewFilterItem item in Children)
      {
        // Same order as GetFlatItems, keeping only checked nodes.
        if (item.Checked)
          lookup.Add(item);
        lookup.AddRange(item.GetSelectedItems());
      }
      return lookup;
    }

    void OnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Checked")
      {
        IsExpanded = true;
        NotifyPropertyChanged("HasInnerSelection");
        // Raising Checked on this node lets its parent's handler run in turn, so a check deep in
        // the tree updates every ancestor.
        NotifyPropertyChanged(e.PropertyName);
      }
      // Name is raised for any property change of a child, and because the parent also receives
      // that Name event, it bubbles up to the root.
      NotifyPropertyChanged("Name");
    }

    public int GetHasMatchCount()
    {
      // Sums only the counts of direct children, not deeper levels.
      int count = 0;
      foreach (JCTreeViewFilterItem item in this.Children)
      {
        count += item.Count;
      }
      return count;
    }

    //Check if the item has input to select sub items
    public bool GetHasInput()
    {
      // True when this node or any of its descendants is checked.
      if (!Checked)
        return Children.Any(x => x.GetHasInput());
      return true;
    }

    public void CopyAttributes(JCTreeViewFilterItem oldFilterItem)
    {
      // Children are matched by Label. A match takes the old count and is merged recursively,
      // while an unmatched old child is added as the same object, with its Parent left unchanged.
      foreach (JCTreeViewFilterItem filterItem in oldFilterItem.Children)
      {
        JCTreeViewFilterItem currentFilterItem = Children.FirstOrDefault(x => x.Label == filterItem.Label);
        if (currentFilterItem != null)
        {
          currentFilterItem.Count = filterItem.Count;
          currentFilterItem.CopyAttributes(filterItem);
        }
        else
          Children.Add(filterItem); 
      }
      // Removals are collected first because Children cannot be modified while it is being
      // enumerated; afterwards every remaining child has a label found among the old node's
      // children.
      List<JCTreeViewFilterItem> l = new List<JCTreeViewFilterItem>();
      foreach (JCTreeViewFilterItem filter in Children)
      {
        if (!oldFilterItem.Children.Any(x => x.Label == filter.Label))
          l.Add(filter);

      }
      foreach (JCTreeViewFilterItem filterItem in l)
      {
        Children.Remove(filterItem);
      }
    }

    public void Reset()
    {
      // Clears the check and the count on this node and every descendant; the shape of the tree is
      // kept.
      this.Checked = false;
      this.Count = 0;
      foreach (var item in this.Children)
      {
        item.Reset();
      }
    }
  }
}
