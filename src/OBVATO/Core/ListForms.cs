/*
 * Form objects that carry filter values by key, with helpers that read one value and split the
 * "filter" value into keywords.
 */
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core
{
  public class GenericFilteredForm : IGenericFilteredForm
  {
    public string FiltersKey { get; set; }
    public IList<GenericFilterForm> Filters { get; set; }
    public IList<GenericFilterForm> DefaultFilters { get; set; }

    public string GetFilterValue(string key)
    {
      if (Filters == null) return "";

      // SingleOrDefault throws if two filters share a key; a missing key or null Filters gives "",
      // but a matching filter with a null Value returns null.
      var existing = Filters.SingleOrDefault(x => x.Key == key);
      if (existing == null) return "";

      return existing.Value;
    }

    public string[] GetKeywords()
    {
      var filter = GetFilterValue("filter");

      // Splitting on single spaces keeps empty entries, e.g. "a  b" gives "a", "", "b".
      if (!string.IsNullOrEmpty(filter))
        return filter.Split(' ');

      return new string[0];
    }
  }

  public class GenericFilterForm
  {
    public string Key { get; set; }
    public string Value { get; set; }
    public object[] Values { get; set; }
    public object Min { get; set; }
    public object Max { get; set; }
    public FilterItemForm[] FilterItems { get; set; }
  }

  public class FilterItemForm
  {
    public int Id { get; set; }
    public string StringId { get; set; }
    public string Name { get; set; }
    public bool IsExcluded { get; set; }
  }
}
