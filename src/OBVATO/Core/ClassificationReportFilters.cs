/*
 * Provides the filter set for classification reports, which consists of one "IsSystem" yes/no
 * filter that tests whether a classification item has a system id. Initialize adds the default
 * filters, which here are all filters, before running the base initialization. CreateFilter builds
 * the system filter for its key and passes any other key to the base collection.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core
{
    public class ClassificationReportFilters : FilterCollection
    {
        protected const string c_IsSystemKey = "IsSystem";
        /// <summary>
        /// Holds the class id of ClassificationItem and is filled once by the static constructor.
        /// </summary>
        private static int[] m_ObjectClassIds;

        static ClassificationReportFilters()
        {
            m_ObjectClassIds = new[] { ClassIds.Get(typeof(ClassificationItem)) };
        }

        public ClassificationReportFilters(Context context) : base(context)
        {
        }

        public override void Initialize(bool loadItems = true)
        {
            // The defaults are the same list as GetAllFilters, so the collection starts out
            // holding the system filter.
            var defaultFilters = GetDefaultFilters(loadItems);
            if (defaultFilters != null && defaultFilters.Any())
            {
                AddRange(defaultFilters);
            }

            base.Initialize(loadItems);
        }

        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            if (key == c_IsSystemKey)
            {
                return CreateSystemFilter(loadItems);
            }

            return base.CreateFilter(key, loadItems);
        }

        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            // Each call builds a new filter instance rather than returning a shared one.
            return new List<IFilter> { CreateSystemFilter(loadItems) };
        }

        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }

        protected IFilter CreateSystemFilter(bool loadItems = true)
        {
            // The filter compares against the SQL expression system_id IS NOT NULL. Item 0 is
            // labelled Yes and item 1 No, and items are added only when loadItems is true.
            var isSystemFilter = new BooleanArrayINFilter(CoreStrings.System, c_IsSystemKey, null, ClassificationReportAttributes.IsSystem, false) { AttributeLitteral = new Litteral("(list.classification_item.system_id IS NOT NULL)") };
            if (loadItems)
            {
                isSystemFilter.Add(new FilterItem(0, CoreStrings.TxtYes));
                isSystemFilter.Add(new FilterItem(1, CoreStrings.TxtNo));
            }

            return isSystemFilter;
        }
    }
}
