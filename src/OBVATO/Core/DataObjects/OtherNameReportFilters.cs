/*
 * Builds the filters for the other-name report, all in the "othername" group: a multi-date-range
 * filter on the record's lifetime start and end, and a type IN-filter. Initialize registers every
 * filter from GetAllFilters as a default before calling the base initialization. CreateFilter
 * rebuilds a filter by key, and any key without a case goes to the base. SyncFilters applies
 * BTOtherName's sync before the base sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class OtherNameReportFilters : FilterCollection
    {
        public const string c_DateKey = "date";
        public const string c_TypeKey = "type";
        public const string c_JurisdictionKey = "jurisdiction";
        public const string c_OtherNameFilterGroup = "othername";

        public OtherNameReportFilters(Context context)
            : base(context)
        {
        }

        #region override

        public override void Initialize(bool loadItems = true)
        {
            // The defaults are all filters, so both the date and type filters are added. The guard
            // only skips an empty or null result.
            IEnumerable<IFilter> defaultFilters = GetDefaultFilters(loadItems);
            if (defaultFilters != null && defaultFilters.Any())
            {
                AddRange(defaultFilters);
            }
            base.Initialize(loadItems);
        }

        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                // The date filter takes no loadItems argument because it has no item list.
                case c_DateKey:
                    return CreateDateFilter();
                case c_TypeKey:
                    return CreateTypeFilter(loadItems);
                default:
                    return base.CreateFilter(key, loadItems);
            }
        }

        /// <summary>
        /// Returns a fresh pair of filters on every call, in order date then type.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            return new List<IFilter>()
            {
                CreateDateFilter(),
                CreateTypeFilter(loadItems),
            };
        }

        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }

        public override void SyncFilters(Context context, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // BTOtherName updates this collection first, and then the base sync runs on the
            // result.
            BTOtherName.SyncFilters(context, this, searchWords, additionalCriteria, syncWithSearchWordsOnly);
            base.SyncFilters(context, searchWords, additionalCriteria, syncWithSearchWordsOnly);
        }

        #endregion

        #region private method
        private IFilter CreateDateFilter()
        {
            return new MultiDateRangeFilter(
            "Date", c_DateKey, CorporateEntities.OtherName, LifetimeAttributes.Start, LifetimeAttributes.End)
            { GroupKey = c_OtherNameFilterGroup, GroupName = CoreStrings.OtherNameRelation };           
        }

        private IFilter CreateTypeFilter(bool loadItems = true)
        {
            // AsAlias maps the filter onto the report's TypeId column. Unlike the date filter's
            // group name, the display name "Type" is a fixed literal.
            var result = new IntArrayINFilter(
            "Type", c_TypeKey, CorporateEntities.OtherName, OtherNameAttributes.Type, false)
            {
                AsAlias = OtherNameReportAttributes.TypeId,
                GroupKey = c_OtherNameFilterGroup,
                GroupName = CoreStrings.OtherNameRelation
            };

            // No empty item is added here, so records without a type cannot be picked through this
            // filter. With loadItems false the filter has no items at all.
            if (loadItems)
            {
                // Each item's id and label come from the "other_name_type" localizable string
                // list, resolved for the current Context.
                foreach (LocalizableString localizableString in LocalizableStringManager.Instance.GetStringList("other_name_type", Context))
                {
                    result.Add(new FilterItem(localizableString.Id, localizableString.Value));
                }
            }

            return result;
        }
        #endregion

    }
}
