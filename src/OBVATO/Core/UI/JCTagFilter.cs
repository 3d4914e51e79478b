/*
 * Filters items by an integer tag mask returned from a caller-supplied delegate, checked against a
 * dictionary that maps tag names to mask values. The constructor presets and selects the entries
 * matching an initial mask. Add and BuildCustomFilters then add entries from real items, and each
 * path rebuilds the base Items list from the lookup. DoFilter keeps an item when its mask
 * BitwiseEquals the value of any checked tag.
 */
using OBVATO.Utilities.Extensions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace OBVATO.Core.UI
{
  public class JCTagFilter : JCFilter
  {
    public delegate int GetTagFunc(object item);

    #region MEMBERS

    private Dictionary<string, int> m_tags = null;
    private GetTagFunc m_getTagFunction;

    #endregion
    #region LIFECYCLE

    public JCTagFilter(string name,
                       Dictionary<string, int> tags,
                       int presetTags,
                       GetTagFunc getTagFunction)
    {
      Name = name;
      m_tags = tags;
      m_getTagFunction = getTagFunction;
      // This must run after m_tags is assigned, because it enumerates the dictionary whenever the
      // preset mask is above zero.
      PresetTags(presetTags);
    }

    #endregion
    #region PUBLIC METHODS

    /// <summary>
    /// Adds the tags matched by this item to the entries already there, so Items lists them too.
    /// </summary>
    public void Add(object item)
    {
      int hasTags = (int)GetValue(item);
      // A zero or negative mask adds nothing, including the 0 that GetValue returns when no
      // delegate is set. Items is still rebuilt below.
      if (hasTags > 0)
      {
        foreach (var t in m_tags)
        {
          if (hasTags.BitwiseEquals(t.Value))
          {
            AddFilterItem(item, t.Key, this.m_ItemsLookup, null);
          }
        }
      }

      base.Items.Clear();
      foreach (var iem in this.m_ItemsLookup)
      {
        base.Items.Add(iem.Value);
      }
    }
    public Task BuildCustomFilters(IEnumerable l)
    {
      foreach (var x in l)
      {
        Add(x);
      }

      return null;
    }

    #endregion
    #region OVERRIDED METHODS

    protected override bool DoFilter(object item)
    {
      int itemTags = m_getTagFunction(item);
      foreach (var tagDescr in Items.Where(x => x.Checked))
      {
        // The indexer throws KeyNotFoundException if a checked entry's Label is not a key of the
        // tag dictionary.
        if (itemTags.BitwiseEquals(m_tags[tagDescr.Label]))
        {
          return true;
        }
      }
      return false;
    }
    protected override object GetValue(object item)
    {
      int flags = 0;
      if (m_getTagFunction != null)
      {
        flags = m_getTagFunction(item);
      }
      return flags;
    }

    private void PresetTags(int tags)
    {
      if (tags > 0)
      {
        var l = new List<string>();
        foreach (var t in m_tags)
        {
          if (tags.BitwiseEquals(t.Value))
          {
            AddFilterItem(t, t.Key, this.m_ItemsLookup, null);
            l.Add(t.Key);
          }
        }

        base.Items.Clear();
        foreach (var iem in this.m_ItemsLookup)
        {
          base.Items.Add(iem.Value);
        }

        if (l.Count > 0)
          SelectedValues = string.Join(";", l);
      }
    }
    #endregion
  }
}
