/*
 * Property filter for path-like values that gives each distinct value one filter item with a count
 * and a short label. The label keeps only the last segment, behind an ellipsis. When two distinct
 * values would share a short label, both labels grow by one segment at a time until they differ.
 */
using OBVATO.Classes.Helpers;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Interfaces;
using OBVATO.Core.Resources;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.UI
{
  public class JCPathFilter : JCPropertyFilter
  {
    public const String c_Ellipsis = "...";
    public char Separator { get; set; }

    protected override void AddFilterItem(Object item, String value, Dictionary<String, JCFilterItem> lookup, Object associatedObject = null)
    {
      if (ExcludeEmptyItem && String.IsNullOrEmpty(value))
        return;
      JCFilterItem filterItem = null;
      // A value already seen only increases its count; the label and associated object stay as set
      // by the first occurrence.
      lookup.TryGetValue(value, out filterItem);
      if (filterItem != null)
      {
        filterItem.Count++;
        return;
      }
      String label = CreateLabel(value, lookup);
      filterItem = new JCFilterItem()
      {
        Label = label,
        Count = 1,
        AssociatedObject = associatedObject,
        Value = value
      };
      lookup[value] = filterItem;
    }

    private String CreateLabel(String value, Dictionary<String, JCFilterItem> lookup)
    {
      // Example with Separator '\\': for "a\\b\\c" the last separator is found, Substring keeps
      // it, and the label becomes "...\\c". A value with no separator is used as its own label.
      int i = value.LastIndexOf(Separator);
      if (i >= 0)
      {
        String label = c_Ellipsis + value.Substring(i);
        // Only the first item that already carries the same label is compared and relabelled.
        var existing = lookup.FirstOrDefault(x => x.Value.Label == label);
        if (existing.Value != null)
        {
          String[] parts = value.Split(Separator);
          String[] existingParts = existing.Key.Split(Separator);

          String existingLabel = existing.Value.Label;
          // Example: "a\\b\\c" against an existing "x\\y\\c" gives "...\\b\\c" and "...\\y\\c" at
          // level 2; these differ, so the loop stops and the existing item is relabelled.
          Int32 j = 2;
          while (label == existingLabel)
          {
            label = PreciseLabel(parts, j);
            existingLabel = PreciseLabel(existingParts, j);
            j++;
          }
          existing.Value.Label = existingLabel;
        }
        return label;
      }
      return value;
    }

    private String PreciseLabel(String[] parts, int level)
    {
      // When level exceeds the number of segments, the skip count is negative and every segment is
      // kept.
      return String.Concat(c_Ellipsis, Separator.ToString(), String.Join(Separator.ToString(), parts.Skip(parts.Length - level)));
    }
  }
}
