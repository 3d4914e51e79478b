/*
 * Moves filter choices from form objects into filter models. GetDefaultFilters turns a form's
 * DefaultFilters into FilterCollectionSettings listing selected keys and per-key items.
 * SynchronizeFilters walks the form's Filters, finds the filter with the same key and, depending
 * on the filter kind, selects matching multi-filter items and adds unknown ones, sets date range
 * bounds, or sets a single int value. It changes the given collection in place and returns it.
 * String values are parsed by TryConvertStringParam, which falls back to a default, and UpdateList
 * forwards to SyncFrom.
 */
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OBVATO.Core
{
  public static class ListHelperCore
  {
    public static FilterCollectionSettings GetDefaultFilters(IGenericFilteredForm filteredListForm)
    {
      if (filteredListForm == null)
        return null;

      var filters = filteredListForm.DefaultFilters;

      // A null form and a null or empty DefaultFilters all return null rather than empty settings.
      if (filters == null || !filters.Any())
        return null;

      var settings = new FilterCollectionSettings();
      settings.SelectedFilters = new List<string>();
      settings.MultiFilterItems = new List<MultiFilterSetting>();

      foreach (var filter in filters)
      {
        // Every default key is listed as selected, even those without items; only filters with
        // items also get a MultiFilterSetting. Example: defaults A (no items) and B (two items)
        // give SelectedFilters A, B and one setting for B.
        settings.SelectedFilters.Add(filter.Key);

        if (filter.FilterItems != null && filter.FilterItems.Length > 0)
        {
          // Only Id, Name and IsExcluded are copied; StringId is not carried over.
          settings.MultiFilterItems.Add(new MultiFilterSetting
          {
            Key = filter.Key,
            Items = filter.FilterItems.Select(x =>
              new MultiFilterItemSetting
              {
                Id = x.Id,
                Name = x.Name,
                IsExcluded = x.IsExcluded
              }).ToArray()
          });
        }
      }

      return settings;
    }

    public static T SynchronizeFilters<T>(T filters, 
                                          IGenericFilteredForm filteredListForm, 
                                          
                                          bool BDFiltersSynchronized = false) where T : FilterCollection
    {
      if (filteredListForm == null)
        return filters;

      var filterForms = filteredListForm.Filters;

      if (filterForms == null)
        return filters;

      foreach (var filterForm in filterForms)
      {
        // Form entries whose key matches no filter are skipped, and if several filters share a key
        // only the first is updated.
        var filterFilter = filters.FirstOrDefault(i => i.Key == filterForm.Key);

        if (filterFilter == null)
          continue;

        if (filterFilter is MultiFilter)
        {
          var formFilterItems = new List<FilterItem>();

          if (filterFilter is StringArrayINFilter)
          {
            if (filterForm.FilterItems != null)
              foreach (var filterFormItem in filterForm.FilterItems)
              {
                //String Array filter works with only StringId.
                if (filterFormItem.StringId == null)
                  formFilterItems.Add(new FilterItem(filterFormItem.Id, filterFormItem.Name, filterFormItem.IsExcluded) { });
                else
                  formFilterItems.Add(new FilterItem(filterFormItem.StringId, filterFormItem.Name, filterFormItem.IsExcluded) { });
              }
          }
          else
          if (filterForm.FilterItems == null && !string.IsNullOrEmpty(filterForm.Value))
          {
            // With no items, a comma-separated Value is read as ids, and an entry that fails to
            // parse becomes id 0: "3, x,7" yields 3, 0, 7.
            var filterValueArray = filterForm.Value.Split(',');
            foreach (var stringValue in filterValueArray)
            {
              int id = TryConvertStringParam<int>(stringValue.Trim(), 0);
              formFilterItems.Add(new FilterItem(id, string.Empty, false));
            }
          }
          else
          if (filterForm.FilterItems != null)
          {
            foreach (var filterFormItem in filterForm.FilterItems)
            {
              formFilterItems.Add(new FilterItem(filterFormItem.Id, filterFormItem.Name, filterFormItem.IsExcluded));
            }
          }

          var multiFilter = filterFilter as MultiFilter;
          var multiFilterItems = multiFilter.Items;

          // Tree filters are matched against GetFlatItems() instead of Items.
          if (multiFilter is TreeViewFilter)
            multiFilterItems = ((TreeViewFilter)multiFilter).GetFlatItems();


          foreach (var filteritem in multiFilterItems)
          {
            // When BDFiltersSynchronized is false, every existing item is marked as having
            // matches; when true, HasMatches is set only on items the form selects.
            if (!BDFiltersSynchronized)
              filteritem.HasMatches = true;

            //matching items should be selected in multifilter
            var selectedFilterItem = formFilterItems.FirstOrDefault(x => x.Id == filteritem.Id);
            if (selectedFilterItem != null)
            {
              filteritem.HasMatches = true;
              filteritem.IsSelected = true;
              filteritem.IsExcluded = selectedFilterItem.IsExcluded;
              // Matching is by Id alone, and each matched form item is removed, so the leftover
              // list holds only entries the filter lacks.
              formFilterItems.Remove(selectedFilterItem);
            }
          }

          //all non matching filterform items must be added to filter
          if (!BDFiltersSynchronized)
          {
            if (multiFilter is TreeViewFilter)
            {
              foreach (var filterItemForm in formFilterItems)
              {
                ((TreeViewFilter)multiFilter).Add(new TreeViewFilterItem(filterItemForm.Id, filterItemForm.Name,
                                                                         filterItemForm.IsExcluded)
                {
                  HasMatches = true,
                  IsSelected = true
                }, null);
              }
            }
            else
            if (filterFilter is StringArrayINFilter)
            {
              foreach (var filterItemForm in formFilterItems)
              {
                // String-array leftovers are re-created from StringId, unlike the other branches,
                // which use Id.
                multiFilter.Add(new FilterItem(filterItemForm.StringId, filterItemForm.Name, filterItemForm.IsExcluded)
                {
                  HasMatches = true,
                  IsSelected = true
                });
              }
            }
            else
            {
              foreach (var filterItemForm in formFilterItems)
              {
                multiFilter.Add(new FilterItem(filterItemForm.Id, filterItemForm.Name, filterItemForm.IsExcluded)
                {
                  HasMatches = true,
                  IsSelected = true
                });
              }
            }
          }
        }
        else
          if (filterFilter is IDateRangeFilter<DateTime>)
        {
          var dateRangeFilter = (filterFilter as IDateRangeFilter<DateTime>);

          // Sources in priority order: Values with at least two entries, then a comma-separated
          // Value, then Min and Max; an entry that is not a DateTime becomes null.
          if (filterForm.Values != null && filterForm.Values.Length >= 2)
          {
            dateRangeFilter.Min = filterForm.Values[0] as DateTime?;
            dateRangeFilter.Max = filterForm.Values[1] as DateTime?;
          }
          else if (!string.IsNullOrEmpty(filterForm.Value))
          {
            // Value needs a comma, because indexing dateString[1] throws without one. "undefined"
            // keeps a bound, an empty max keeps Max, and a string not in yyyy-MM-dd HH:mm:ss form
            // keeps the current bound.
            var dateString = filterForm.Value.Split(',');
            var minDateString = dateString[0];
            var maxDateString = dateString[1];

            if (minDateString != "undefined")
            {
              dateRangeFilter.Min = 
                TryConvertStringParam<DateTime?>(minDateString, dateRangeFilter.Min);
            }

            if (maxDateString != "undefined" && maxDateString != "")
            {
              dateRangeFilter.Max =
                TryConvertStringParam<DateTime?>(maxDateString, dateRangeFilter.Max);
            }
          }
          else
          {
            dateRangeFilter.Min = filterForm.Min as DateTime?;
            dateRangeFilter.Max = filterForm.Max as DateTime?;
          }

          dateRangeFilter.SetHasMatches(null);
        }
        else
          if (filterFilter is SingleFilter<int>)
        {
          var singleFilter = (filterFilter as SingleFilter<int>);

          // A null or unparsable Value keeps the current value.
          singleFilter.Value = TryConvertStringParam<int?>(filterForm.Value, singleFilter.Value);
        }
      }

      return filters;
    }

    /// <summary>
    /// DateTime targets need the exact invariant format yyyy-MM-dd HH:mm:ss, and anything else
    /// returns the default. Other types go through Convert.ChangeType on the underlying type under
    /// the current culture, and any exception also returns the default, so "abc" as int? gives the
    /// default.
    /// </summary>
    static T TryConvertStringParam<T>(string value, T defaultValue)
    {
      if (value == null)
        return defaultValue;

      var t = typeof(T);

      // Get the type that was made nullable.
      var valueType = Nullable.GetUnderlyingType(t) ?? t;

      if (valueType == typeof(DateTime))
      {
        DateTime result;

        if (!DateTime.TryParseExact(value, "yyyy-MM-dd HH:mm:ss",
                                       CultureInfo.InvariantCulture,
                                       DateTimeStyles.RoundtripKind, out result))
          return defaultValue;

        return (T)(object)result;
      }  

      try
      {
        var result = (T)Convert.ChangeType(value, valueType);
        return (result == null) ? defaultValue : result;
      }
      catch (Exception)
      {
        return defaultValue;
      }
    }

    public static void UpdateList<SourceType, DestinationType>(IEnumerable<SourceType> source,
          IList<DestinationType> destination,
          Func<SourceType, DestinationType, bool> compare,
          Action<SourceType, DestinationType> updateDestination = null,
          Func<SourceType, DestinationType> createInstance = null)
    {
      // A null destination is ignored; otherwise the call passes createInstance plus fixed null
      // and true arguments to SyncFrom.
      if (destination == null)
        return;

      destination.SyncFrom(source, compare, updateDestination, createInstance, null, true);
    }

    public static void UpdateList<SourceType, DestinationType>(IEnumerable<SourceType> source,
          IEnumerable<DestinationType> destination,
          Func<SourceType, DestinationType, bool> compare,
          Action<SourceType, DestinationType> updateDestination = null)
    {
      // This overload takes a plain IEnumerable and passes no instance creator.
      if (destination == null)
        return;

      destination.SyncFrom(source, compare, updateDestination);
    }
  }
}
