/*
 * Builds the filter set for the corporate-actor report. It has two filters, both in the
 * "corpoactor" group: a multi-date-range filter on the actor's lifetime start and end, and a title
 * IN-filter. Initialize adds the default filters, which are exactly what GetAllFilters returns,
 * before running the base initialization. CreateFilter rebuilds a single filter from its key and
 * passes unknown keys to the base. Title items are looked up by CorporationInfoId, so set that
 * property before any call that loads items.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Core.DataObjects
{
    public class CorpoActorReportFilters : FilterCollection
    {
        /// <summary>
        /// These keys are the lookup strings that CreateFilter switches on.
        /// </summary>
        public const string c_DateKey = "date";
        public const string c_TitleKey = "title";
        public const string c_FunctionKey = "function";

        public const string c_CorpoActorFilterGroup = "corpoactor";

        public CorpoActorReportFilters(Context context)
            : base(context)
        { }

        #region override

        public override void Initialize(bool loadItems = true)
        {
            // The defaults are all filters, so Initialize always adds both the date filter and the
            // title filter. The Any check only guards against an empty or null result.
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
                // The date filter has no selectable items, so it ignores loadItems.
                case c_DateKey:
                    return CreateDateFilter();
                case c_TitleKey:
                    return CreateTitleFilter(loadItems);
                default:
                    return base.CreateFilter(key, loadItems);
            }

        }

        /// <summary>
        /// Returns a new list on every call, so callers never share filter instances. Note that
        /// loadItems defaults to false here but to true in Initialize.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            return new List<IFilter>()
            {
                CreateDateFilter()
                , CreateTitleFilter(loadItems)
            };
        }

        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }

        public override void SyncFilters(Context context, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // The business-tool sync runs before the base sync, so the base always sees the filter
            // state left by BTCorpoActor.
            BTCorpoActor.SyncFilters(context, this, searchWords, additionalCriteria, syncWithSearchWordsOnly);
            base.SyncFilters(context, searchWords, additionalCriteria, syncWithSearchWordsOnly);
        }

        #endregion

        #region private method

        private IFilter CreateDateFilter()
        {
            return new MultiDateRangeFilter(
            "Date", c_DateKey, CorporateEntities.CorpoActor, LifetimeAttributes.Start, LifetimeAttributes.End) 
            { GroupKey = c_CorpoActorFilterGroup, GroupName = CoreStrings.CorpoActorObject };
        }

        private IFilter CreateTitleFilter(bool loadItems = true)
        {
            // AsAlias points the filter at the report's own TitleId column, while the constructor
            // names the CorpoActor entity attribute.
            var result = new IntArrayINFilter(
            CoreStrings.TitleFilter, c_TitleKey, CorporateEntities.CorpoActor, CorpoActorAttributes.TitleId, true)
            { 
                AsAlias = CorpoActorReportAttributes.TitleId,
                GroupKey = c_CorpoActorFilterGroup,
                GroupName = CoreStrings.CorpoActorObject
            };

            // The empty item (id -1) is added even when loadItems is false, so rows without a
            // title can always be selected.
            result.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));

            if (loadItems)
            {
                // CorporationInfoId is 0 unless it was set, so the title list is requested for id
                // 0 in that case.
                foreach (ClassificationItem classificationItem in BTCorpoActor.GetTitleList(CorporationInfoId, Context))
                {
                    result.Add(new FilterItem(classificationItem.Id, classificationItem.StringValue));
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Selects which corporation's titles CreateTitleFilter loads. The setting takes effect
        /// only for filters built after it is assigned.
        /// </summary>
        public int CorporationInfoId { get; set; }
    }
}
