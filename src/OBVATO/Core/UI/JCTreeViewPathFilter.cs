/*
 * Filter that turns each item's path string into a tree of JCTreeViewFilterItem nodes, one node
 * per path prefix, keyed by full path; checking nodes keeps the items whose path matches. GetValue
 * reads the path through Property and/or Converter and normalises '/' to '\\'. Add splits the path
 * into segments and builds or reuses nodes in a lookup dictionary. BuildCustomFilters runs Add
 * over all items off the UI thread, then merges the new nodes into the displayed tree on the UI
 * thread, keeping checked nodes. NotifyFilterChanged takes a snapshot of checked node values,
 * which DoFilter matches against.
 */
using OBVATO.Classes.Helpers;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Interfaces;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
  public class JCTreeViewPathFilter : JCFilter
  {
    private const char c_Separator = '\\';
    private const char c_ReverseSeparator = '/';
    public delegate void DropFilesFunc(String[] item, JCTreeViewFilterItem filterItem);

    PropertyInfo m_Property = null;

    DropFilesFunc m_DropFilesFunc;
    public DropFilesFunc DropFilesFuncc
    {
      get { return m_DropFilesFunc; }
      set
      {
        if (m_DropFilesFunc != value)
        {
          m_DropFilesFunc = value;
        }
      }
    }

    public PropertyInfo Property
    {
      get { return m_Property; }
      set { m_Property = value; }
    }

    public IValueConverter Converter { get; set; }
    public object ConverterParameter { get; set; }

    public override Task BuildCustomFilters(IEnumerable l)
    {
      Dictionary<String, JCFilterItem> items = new Dictionary<String, JCFilterItem>();
      // Items are collected into a fresh dictionary in a background task; the existing tree is
      // touched only in the continuation that runs on the UI thread.
      return JCUIDispatcher.ContinueWithUI(JCUIDispatcher.ExecuteTask(() =>
      {
          foreach (Object item in l)
            Add(item, items);

          // A filter with one distinct value offers no choice, so it is cleared unless that value
          // is already checked.
          if (items.Count == 1)
          {
            if (!items.First().Value.Checked)
              items.Clear();
          }
      }), () =>
      {
          m_ItemsLookup = items;

          // Keyed by full path value; ToDictionary throws if two nodes in the tree share a value.
          Dictionary<String, JCTreeViewFilterItem> treeViewItemLookup = GetLookupFlatItems().ToDictionary(z => z.Value);

          foreach (var newItem in items)
          {
            JCTreeViewFilterItem exist;
            if (treeViewItemLookup.TryGetValue(newItem.Key, out exist))
            {
              treeViewItemLookup.Remove(newItem.Key); //This remaining item will be removed from the filter.
              exist.Count = newItem.Value.Count;
              // Existing nodes are kept, so their check and expansion state survive; only the
              // count and children are refreshed from the new node.
              exist.CopyAttributes(newItem.Value as JCTreeViewFilterItem);
            }
            else
            {
              // New nodes that have a parent reach the tree through their root's Children, so only
              // new roots are added to Items.
              if (newItem.Value is JCTreeViewFilterItem && (newItem.Value as JCTreeViewFilterItem).Parent == null)
                Items.Add(newItem.Value);
            }
          }


          //Remove old items
          foreach(var i in treeViewItemLookup)
          {
            // Stale nodes that are still checked are kept, so the user's selection is not lost.
            if (!i.Value.Checked)
            {
              i.Value.Checked = false;
              RemoveItems(i.Value);
            }
          }

          NotifyPropertyChanged("Name");
      }, true);
    }

    protected override object GetValue(object item)
    {
      object value = null;
      if (Property != null)
      {
        // When a Converter is set, the property value is converted. With no Property, the
        // converter alone maps the whole item, and with neither the value becomes empty.
        object v = Property.GetValue(item, null);
        value = Converter != null ? Converter.Convert(v, null, ConverterParameter, null) : v;
      }
      else
      {
        value = Converter != null ? Converter.Convert(item, null, ConverterParameter, null) : null;
      }

      if (value == null)
        value = String.Empty;
      // Example: "C:/data/x" becomes "C:\\data\\x", so both separator styles produce the same
      // tree.
      value = ReplaceReverseSeparator(value.ToString());
      return value;
    }

    protected override Boolean DoFilter(Object item)
    {
      // GetValue returns a path string, which is matched exactly against the checked node values.
      object value = GetValue(item);

      String val = null;
      if (value is ICollection)
      {
        foreach (object v in (ICollection)value)
        {
          if (v != null)
          {
            val = v.ToString();
            if (m_CheckedLookup.Contains(val))
              return true;
          }
        }
      }
      else
      {
        val = value.ToString();
        // Only an exact path match counts: a checked folder node keeps items whose path equals
        // that node's value, not items below it.
        if (m_CheckedLookup.Contains(val))
          return true;
      }
      return false;
    }

    protected override void NotifyFilterChanged()
    {
      // Rebuilt from the whole tree before listeners are notified, so DoFilter sees the current
      // checks.
      m_CheckedLookup = new HashSet<String>(
        GetLookupFlatItems().Where(x => x.Checked).Select(x => x.Value));

      DoNotifyFilterChanged();
      NotifyPropertyChanged("Name");
    }

    public override void Add(object item, Dictionary<string, JCFilterItem> lookup)
    {
      object value = GetValue(item);
      if (value != null)
      {
        String textValue = value.ToString();
        textValue = ReplaceReverseSeparator(textValue);
        // Empty paths and paths without a separator are handled as flat values by the base class.
        if (String.IsNullOrEmpty(textValue))
        {
          base.Add(item, lookup);
          return;
        }
        String[] parts = textValue.Split(c_Separator);
        if (parts.Count() == 1)
        {
          base.Add(item, lookup);
          return;
        }

        // The first segment becomes a root node, keyed by that segment alone.
        String path = parts.First();
        JCTreeViewFilterItem rootItem = null;

        JCFilterItem exist = null;
        lookup.TryGetValue(path, out exist);
        if (exist == null)
        {
          rootItem = new JCTreeViewFilterItem();
          rootItem.Label = path;
          rootItem.Value = path;
          lookup.Add(rootItem.Label, rootItem);
        }
        else
          rootItem = exist as JCTreeViewFilterItem;

        if (parts.Count() > 1)
        {
          JCTreeViewFilterItem previous = rootItem;
          // Example: "C:\\a\\b" gives root "C:", then nodes "C:\\a" and "C:\\a\\b", each created
          // only if its full path is not yet in the lookup. previous moves down one level each
          // time, so each node is parented to the one before it.
          for (int i = 0; i < parts.Count(); i++)
          {
            if (i != 0)
            {
              previous = AddIfDontExist(previous, previous.Value + c_Separator + parts[i], lookup);
            }
          }
        }

        if (rootItem.Children.Count > 0)
        {
          // Only the node with the item's full path is counted, so a node's Count is the number of
          // items whose path ends exactly there; intermediate nodes are not incremented here.
          var result = rootItem.GetFlatItems().FirstOrDefault(x => x.Value == textValue);
          if (result != null)
          {
            result.Count = result.Count + 1;
          }
        }
      }
    }

    private JCTreeViewFilterItem AddIfDontExist(JCTreeViewFilterItem filterItem, String filterItemValueSearched, Dictionary<String, JCFilterItem> lookup)
    {
      JCFilterItem currentFilterItem;
      // The lookup holds every node by full path, so reaching a path again returns the same node
      // and no duplicate child is made.
      if (lookup.TryGetValue(filterItemValueSearched, out currentFilterItem))
        return currentFilterItem as JCTreeViewFilterItem;

      string[] parts = filterItemValueSearched.Split(c_Separator);

      JCTreeViewFilterItem newFilterItem = new JCTreeViewFilterItem();
      // The label is the last segment, while Value keeps the full path used as the key.
      newFilterItem.Label = parts.Last();
      newFilterItem.Value = filterItemValueSearched;
      newFilterItem.Parent = filterItem;
      filterItem.Children.Add(newFilterItem);
      lookup.Add(filterItemValueSearched, newFilterItem);
      return newFilterItem;
    }

    protected override void AddFilterItem(Object item, String value, Dictionary<String, JCFilterItem> lookup, Object associatedObject = null)
    {
      // Used for flat values: repeats only increase the count, and the label is the text after the
      // last backslash, or the whole value when there is none.
      if (ExcludeEmptyItem && String.IsNullOrEmpty(value))
        return;
      JCFilterItem filterItem = null;
      lookup.TryGetValue(value, out filterItem);
      if (filterItem != null)
      {
        filterItem.Count++;
        return;
      }
      String label = value.Split(c_Separator).Last();
      filterItem = new JCTreeViewFilterItem()
      {
        Label = label,
        Count = 1,
        AssociatedObject = associatedObject,
        Value = value
      };
      lookup[value] = filterItem;
    }

    private IEnumerable<JCTreeViewFilterItem> GetLookupFlatItems()
    {
      List<JCTreeViewFilterItem> lookup = new List<JCTreeViewFilterItem>();
      // Roots and all their descendants in depth-first order; Cast throws if Items holds any other
      // item type.
      foreach (JCTreeViewFilterItem item in this.Items.Cast<JCTreeViewFilterItem>())
      {
        lookup.Add(item);
        lookup.AddRange(item.GetFlatItems());
      }
      return lookup;
    }

    private String ReplaceReverseSeparator(String path)
    {
      return path.Replace(c_ReverseSeparator, c_Separator);
    }
  }
}
