/*
 * Builds the filters offered on the activity definition report. Five fixed filters (system,
 * billable, location, outlay or fee, code type) each map a key to a report attribute, and one
 * classification filter is added per classification of the activity definition class. Initialize
 * adds every filter from GetDefaultFilters, which is simply GetAllFilters, before running the base
 * initialization. CreateFilter rebuilds a single filter from its key. The loadItems flag decides
 * whether the selectable choices are filled in or the filter is returned empty.
 */
using System.Collections.Generic;
using System.Linq;

using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    public class ActivityDefinitionReportFilters : FilterCollection
    {
        /// <summary>
        /// Holds just the ActivityDefinition class id. Being static, it is computed once and shared
        /// by every instance, and it is passed to both classification builders as the object
        /// classes.
        /// </summary>
        private static int[] m_ObjectClassIds = new[] { Classes.ClassIds.Get(typeof(ActivityDefinition)) };

        /// <summary>
        /// Keys that CreateFilter matches exactly and that each filter carries as its identifier.
        /// </summary>
        public const string c_IsSystemKey = "system";
        public const string c_Facturable = "facturable";
        public const string c_Location = "location";
        public const string c_CodeType = "code_type";
        public const string c_DeboursHonoraire = "debours_honoraire";
        public const string c_TypeActivityDefinitionKey = "activity_def_type";

        public ActivityDefinitionReportFilters(Context context) : base(context) { }

        /// <summary>
        /// Adding the default filters before base.Initialize means the base step already sees the
        /// populated collection. A null or empty result adds nothing.
        /// </summary>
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
        /// Exact keys are tried first, then any key that starts with the classification prefix,
        /// then the base class. A key matching none of these is left to base.CreateFilter.
        /// </summary>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                case c_IsSystemKey:
                    return CreateIsSystemFilter(loadItems);
                case c_Facturable:
                    return CreateFacturableFilter(loadItems);
                case c_Location:
                    return CreateLocationFilter(loadItems);
                case c_DeboursHonoraire:
                    return CreateOutlayFeeFilter(loadItems);
                case c_TypeActivityDefinitionKey:
                    return CreateActivityDefinitionTypeFilter(loadItems);
            }

            if (key.StartsWith(c_ClassificationFilterPrefix))
            {
                return CreateClassificationFilter(key, loadItems);
            }

            return base.CreateFilter(key, loadItems);
        }

        /// <summary>
        /// The order is fixed: the five built-in filters, then any classification filters. A null
        /// or empty classification result leaves only the five.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var filters = new List<IFilter>();
            filters.Add(CreateIsSystemFilter(loadItems));
            filters.Add(CreateFacturableFilter(loadItems));
            filters.Add(CreateLocationFilter(loadItems));
            filters.Add(CreateOutlayFeeFilter(loadItems));
            filters.Add(CreateActivityDefinitionTypeFilter(loadItems));

            var classificationFilters = GetAllClassificationsFilter(loadItems);
            if (classificationFilters != null && classificationFilters.Any())
            {
                filters.AddRange(classificationFilters);
            }
            return filters;
        }

        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }

        /// <summary>
        /// Here the value 1 is labelled yes and 0 no. The billable, location and outlay/fee filters
        /// below use the reverse mapping, with 0 for the first choice.
        /// </summary>
        private IFilter CreateIsSystemFilter(bool loadItems = true)
        {
            BooleanArrayINFilter filter = new BooleanArrayINFilter(
                CoreStrings.System,
                c_IsSystemKey,
                null,
                ActivityDefinitionReportAttributes.IsSystem)
            {
                AsAlias = ActivityDefinitionReportAttributes.IsSystem
            };

            // When loadItems is false the filter keeps its key and attribute but has no choices.
            if (loadItems)
            {
                filter.Add(new FilterItem(1, CoreStrings.TxtYes));
                filter.Add(new FilterItem(0, CoreStrings.TxtNo));
            }

            return filter;
        }

        private IFilter CreateFacturableFilter(bool loadItems = true)
        {
            BooleanArrayINFilter filter = new BooleanArrayINFilter(
                CoreStrings.FilterBillable,
                c_Facturable,
                null,
                ActivityDefinitionReportAttributes.IsFacturable)
            {
                AsAlias = ActivityDefinitionReportAttributes.IsFacturable
            };

            if (loadItems)
            {
                filter.Add(new FilterItem(0, CoreStrings.TxtYes));
                filter.Add(new FilterItem(1, CoreStrings.TxtNo));
            }

            return filter;
        }

        private IFilter CreateLocationFilter(bool loadItems = true)
        {
            BooleanArrayINFilter filter = new BooleanArrayINFilter(
                CoreStrings.FilterLocation,
                c_Location,
                null,
                ActivityDefinitionReportAttributes.Location)
            {
                AsAlias = ActivityDefinitionReportAttributes.Location
            };

            if (loadItems)
            {
                filter.Add(new FilterItem(0, CoreStrings.TxtYes));
                filter.Add(new FilterItem(1, CoreStrings.TxtNo));
            }

            return filter;
        }

        /// <summary>
        /// Splits activity definitions by the IsOutlay attribute, with value 0 labelled outlay and
        /// 1 labelled fee.
        /// </summary>
        private IFilter CreateOutlayFeeFilter(bool loadItems = true)
        {
            BooleanArrayINFilter filter = new BooleanArrayINFilter(
                CoreStrings.ActivityOutlayOrFee,
                c_DeboursHonoraire,
                null,
                ActivityDefinitionReportAttributes.IsOutlay)
            {
                AsAlias = ActivityDefinitionReportAttributes.IsOutlay
            };

            if (loadItems)
            {
                filter.Add(new FilterItem(0, CoreStrings.ActivityOutlay));
                filter.Add(new FilterItem(1, CoreStrings.ActivityFee));
            }

            return filter;
        }

        /// <summary>
        /// The choices are not fixed here. When loading, they are filled from the classification
        /// system for activity definition types.
        /// </summary>
        private IFilter CreateActivityDefinitionTypeFilter(bool loadItems = true)
        {
            var filter = new IntArrayINFilter(
                CoreStrings.ActivityDefinitionCodeType,
                c_TypeActivityDefinitionKey,
                null,
                ActivityDefinitionReportAttributes.CodeType,
                true)
            {
                AsAlias = ActivityDefinitionReportAttributes.CodeType
            };

            if (loadItems)
            {
                PopulateSystemClassDefFilter(filter, ClassificationSystemIds.ActivityDefTypes, Context);
            }

            return filter;
        }

        /// <summary>
        /// Each item-id and definition-id attribute, and the prefix, is passed twice, and the
        /// filter is scoped to m_ObjectClassIds. The caller's key is passed through so the filter
        /// can be rebuilt from it.
        /// </summary>
        public ClassificationFilter CreateClassificationFilter(string key, bool loadItems = true)
        {
            return CreateClassifFilter(key, null,
                ActivityDefinitionReportAttributes.ClassificationItemIds,
                ActivityDefinitionReportAttributes.ClassificationDefIds,
                Context, loadItems,
                ActivityDefinitionReportAttributes.ClassificationItemIds,
                ActivityDefinitionReportAttributes.ClassificationDefIds,
                null, true,
                m_ObjectClassIds,
                c_ClassificationFilterPrefix, c_ClassificationFilterPrefix
            );
        }

        /// <summary>
        /// Uses the same attributes and class ids as CreateClassificationFilter, but through
        /// BTFilter, producing every classification filter at once.
        /// </summary>
        public IEnumerable<ClassificationFilter> GetAllClassificationsFilter(bool loadItems = false)
        {
            return BTFilter.CreateAllClassificationFilters(m_ObjectClassIds,
                null,
                ActivityDefinitionReportAttributes.ClassificationItemIds,
                ActivityDefinitionReportAttributes.ClassificationDefIds, 
                Context, loadItems, 
                ActivityDefinitionReportAttributes.ClassificationItemIds,
                ActivityDefinitionReportAttributes.ClassificationDefIds,
                null, true 
            );
        }
    }
}
