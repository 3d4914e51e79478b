/*
 * Builds the filters of the plannings list over planning index entries: GetAllFilters lists every
 * one available, and Initialize adds the default ones, then runs the base initialization.
 */
using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The filters of the plannings list: reference date, completion and the plannings' classifications.
    /// </summary>
    public class IndexedPlanningFilters : FilterCollection
    {
        public const string c_ReferenceDateKey = "planning_reference_date";
        public const string c_CompletedKey = "planning_completed";

        public IndexedPlanningFilters(Context context) : base(context)
        {
        }

        public override void Initialize(bool loadItems = true)
        {
            // The defaults are added before base.Initialize, and loadItems is passed to both.
            AddRange(GetDefaultFilters(loadItems));
            base.Initialize(loadItems);
        }

        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var filters = new List<IFilter>();
            // One date filter reads two columns, the reference date and EndDate, the end of the
            // last non-deleted activity as SyncFrom sets it.
            filters.Add(new MultiDateRangeFilter("Date", c_ReferenceDateKey, IndexedDataEntity.Planning, IndexedPlanningAttributes.ReferenceDate, IndexedPlanningAttributes.EndDate));
            filters.Add(CreateYesNoFilter(CoreStrings.ActivityState, c_CompletedKey, IndexedDataEntity.Planning, IndexedPlanningAttributes.IsCompleted, loadItems));
            // Classification filters for the Planning class only, over the entry's item and
            // definition id columns.
            filters.AddRange(BTFilter.CreateAllClassificationFilters(new[] { ClassIds.Get(typeof(Planning)) }, IndexedDataEntity.Planning, IndexedPlanningAttributes.ClassificationItemIds, IndexedPlanningAttributes.ClassificationDefIds, Context, loadItems));
            return filters;
        }
    }
}
