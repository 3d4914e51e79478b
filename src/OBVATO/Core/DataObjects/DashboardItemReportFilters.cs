/*
 * Builds the two filters of the dashboard item report: whether an item is a matter, and which
 * object classes it relates to. Initialize adds all of them, since GetDefaultFilters returns
 * GetAllFilters, before running the base initialization. CreateFilter rebuilds one filter by key
 * and otherwise defers to the base class.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    public class DashboardItemReportFilters : FilterCollection
    {
        public const string c_IsMatterKey = "is_matter";
        public const string c_ObjectClassIdsKey = "object_class_ids";

        public DashboardItemReportFilters(Context context) : base(context) { }

        public override void Initialize(bool loadItems = true)
        {
            var filters = GetDefaultFilters(loadItems);

            if (filters != null && filters.Any())
            {
                AddRange(filters);
            }

            base.Initialize(loadItems);
        }

        /// <summary>
        /// Keys other than the two constants go to base.CreateFilter.
        /// </summary>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                case c_IsMatterKey:
                    return CreateIsMatterFilter(loadItems);
                case c_ObjectClassIdsKey:
                    return CreateObjectClassIdsFilter(loadItems);
            }

            return base.CreateFilter(key, loadItems);
        }

        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var filters = new List<IFilter>
            {
                CreateIsMatterFilter(loadItems),
                CreateObjectClassIdsFilter(loadItems)
            };
            return filters;
        }

        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }

        /// <summary>
        /// Filters on the dashboard item's IsMatter attribute but is aliased to the report
        /// attribute of the same name. The value 0 is labelled yes and 1 no.
        /// </summary>
        private IFilter CreateIsMatterFilter(bool loadItems)
        {
            var filter = new BooleanArrayINFilter(
                CoreStrings.DashboardItemIsMatterFilter,
                c_IsMatterKey,
                BusinessEntity.DashboardItem,
                DashboardItemAttributes.IsMatter)
            {
                AsAlias = DashboardItemReportAttributes.IsMatter
            };

            if (loadItems)
            {
                filter.Add(new FilterItem(0, CoreStrings.TxtYes));
                filter.Add(new FilterItem(1, CoreStrings.TxtNo));
            }

            return filter;
        }

        /// <summary>
        /// An overlap filter on the item's ObjectClassIds array, so a row qualifies when its array
        /// shares a value with the selected ids.
        /// </summary>
        private IFilter CreateObjectClassIdsFilter(bool loadItems = true)
        {
            var filter = new IntArrayOVERLAPFilter(
                CoreStrings.DashboardItemObjectClassIdsFilter,
                c_ObjectClassIdsKey,
                BusinessEntity.DashboardItem,
                DashboardItemAttributes.ObjectClassIds,
                true)
            {
                AsAlias = DashboardItemReportAttributes.ObjectClassIds
            };
            // The empty choice (-1) is added whatever loadItems is, so even an unloaded filter
            // holds one item.
            filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));

            if (loadItems)
            {
                // Only activities, matters and JaltetroDoc class ids are offered as choices.
                filter.Add(new FilterItem(ClassIds.Get(typeof(Activity)), CoreStrings.ActivityClassTypeName));
                filter.Add(new FilterItem(ClassIds.Get(typeof(Matter)), CoreStrings.MatterClassTypeName));
                filter.Add(new FilterItem(ClassIds.Get(typeof(JaltetroDoc)), CoreStrings.JaltetroDocClassTypeName));
            }

            return filter;
        }
    }
}
