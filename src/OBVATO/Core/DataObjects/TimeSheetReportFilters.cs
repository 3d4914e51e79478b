/*
 * Builds the filter set for the time sheet report. It has up to seven filters, each tied to an
 * entity attribute, a report alias and a filter group, and each optionally filled with items from
 * the database or with fixed labels. Initialize adds the list from GetDefaultFilters, which is the
 * same list GetAllFilters builds, before base initialization runs. CreateFilter maps a single key
 * to the same private factories, so a filter rebuilt by key matches the one in the full list.
 * SyncFilters hands the collection to BTTimeSheet.SyncFilters before the base synchronization.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public class TimeSheetReportFilters : FilterCollection
    {
        public TimeSheetReportFilters(Context context) : base(context) { }

        /// <summary>
        /// Each key is matched in CreateFilter to exactly one factory method below. Keys not listed
        /// here fall through to the base class.
        /// </summary>
        public const string c_ChronoKey = "chrono";
        public const string c_InfoBureauKey = "infobureau";
        public const string c_CodeActivityDefinitionKey = "definitions";
        public const string c_EmployeeFeeKey = "employee_fee";
        public const string c_OutlayOrFeeActivityDefinitionKey = "outlay_or_fee";
        public const string c_JudiciaryOrExtraActivityDefinitionKey = "judiciary_or_extra";
        public const string c_EmployeeKey = "employees";

        //key groups
        public const string c_ActivityFilterGroup = "activity";
        /// <summary>
        /// Filters are grouped by level: matter (info bureau), activity definition (codes,
        /// outlay/fee, judiciary) and activity (chrono, fee, employee).
        /// </summary>
        public const string c_ActivityDefinitionFilterGroup = "activity_def";
        public const string c_MatterFilterGroup = "matter";

        #region Filter Engine

        /// <summary>
        /// initializes the filter collection with the needed filter items (default filter items)
        /// </summary>
        public override void Initialize(bool loadItems = true)
        {
            // The filters are added before base.Initialize, so the base step works on a collection
            // that already holds them. A null or empty list adds nothing, and base initialization
            // still runs.
            var filters = GetDefaultFilters(loadItems);
            if (filters != null && filters.Any())
                AddRange(filters);

            base.Initialize(loadItems);
        }

        /// <summary>
        /// getting the filter item by its key
        /// </summary>
        /// <param name="loadItems">whether or not filter items should be loaded as well</param>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            // Every case passes loadItems straight through. For example, CreateFilter("chrono",
            // false) still returns the chrono filter, holding only its -1 empty item.
            switch (key)
            {
                case c_ChronoKey:
                    return CreateChronoFilter(loadItems);
                case c_InfoBureauKey:
                    return CreateInfoBureauFilter(loadItems);
                case c_CodeActivityDefinitionKey:
                    return CreateActivityCodeFilter(loadItems);
                case c_EmployeeFeeKey:
                    return CreateEmployeeFeeFilter(loadItems);
                case c_OutlayOrFeeActivityDefinitionKey:
                    return CreateOutlayFilter(loadItems);
                case c_JudiciaryOrExtraActivityDefinitionKey:
                    return CreateJudiciaryFilter(loadItems);
                case c_EmployeeKey:
                    return CreateEmployeeFilter(loadItems);
                default:
                    return base.CreateFilter(key, loadItems);
            }
        }

        /// <summary>
        /// Get all filters, may not be the same as the default filters
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            // This order is the order the filters end up in after Initialize: chrono, info bureau,
            // activity codes, outlay/fee, judiciary, employee fee, employees. Only the info bureau
            // result is checked for null before it is added.
            var retValue = new List<IFilter>();
            retValue.Add(CreateChronoFilter(loadItems));
            var filter = CreateInfoBureauFilter(loadItems);
            if (filter != null)
                retValue.Add(filter);

            retValue.Add(CreateActivityCodeFilter(loadItems));
            retValue.Add(CreateOutlayFilter(loadItems));
            retValue.Add(CreateJudiciaryFilter(loadItems));
            retValue.Add(CreateEmployeeFeeFilter(loadItems));
            retValue.Add(CreateEmployeeFilter(loadItems));

            return retValue;
        }

        /// <summary>
        /// Get default filters
        /// </summary>
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            // Defaults are the full list, so any filter added to GetAllFilters also becomes a
            // default one.
            return GetAllFilters(loadItems);
        }
        #endregion Filter Engine

        #region implementation

        public override void SyncFilters(Context context, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // BTTimeSheet.SyncFilters receives this collection first, with the same arguments, and
            // the base synchronization runs after it.
            BTTimeSheet.SyncFilters(context, this, searchWords, additionalCriteria, syncWithSearchWordsOnly);
            base.SyncFilters(context, searchWords, additionalCriteria, syncWithSearchWordsOnly);
        }

        private IFilter CreateInfoBureauFilter(bool loadItems = true)
        {
            var filter = new IntArrayINFilter(CoreStrings.BureauTitle, c_InfoBureauKey, IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, false, null)
            {
                AsAlias = TimeSheetReportAttributes.InfoBureauId,
                GroupKey = c_MatterFilterGroup,
                GroupName = CoreStrings.MatterFilterGroup
            };

            if (loadItems)
            {
                // Only the id and identifiant are queried: the id becomes the item value and the
                // identifiant its label.
                var coll = new InfoBureauCollection(Context);
                coll.Query(new Enum[] { StandardAttributes.Id, InfoBureauAttributes.Identifiant });
                foreach (InfoBureau item in coll)
                    filter.Add(new FilterItem(item.Id, item.Identifiant, false));
            }
            return filter;
        }

        public IFilter CreateActivityCodeFilter(bool loadItems = true)
        {
            var filter = new IntArrayINFilter(CoreStrings.Definitions, c_CodeActivityDefinitionKey, IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, false, null)
            {
                AsAlias = TimeSheetReportAttributes.DefinitionId,
                GroupKey = c_ActivityDefinitionFilterGroup,
                GroupName = CoreStrings.ActivityDefinitionFilterGroup
            };
            if (loadItems == true)
            {
                var coll = new ActivityDefinitionCollection(Context);
                // Only definitions flagged AppearOnFilterList are loaded, and they are sorted by
                // code in memory before becoming items.
                coll.Query(new Enum[] { StandardAttributes.Id, ActivityDefinitionAttributes.Code, ActivityDefinitionAttributes.AppearOnFilterList },
                    new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.AppearOnFilterList, true, Criterion.Operators.Equal));

                foreach (ActivityDefinition item in from x in coll orderby x.Code select x)
                    filter.Add(new FilterItem(item.Id, item.Code, false));
            }
            return filter;
        }

        private IFilter CreateEmployeeFeeFilter(bool loadItems = true)
        {
            var filter = new IntArrayINFilter(CoreStrings.Tarification, c_EmployeeFeeKey, BusinessEntity.Fee, StandardAttributes.Id, true, null)
            {
                AsAlias = TimeSheetReportAttributes.FeeId,
                GroupKey = c_ActivityFilterGroup,
                GroupName = CoreStrings.ActivityFilterGroup
            };
            // The -1 empty item is added even when loadItems is false, so the filter always offers
            // an empty choice ahead of any fee.
            filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
            if (loadItems == true)
            {
                var coll = new FeeCollection(Context);
                // Fees are sorted by code through the collection's sort descriptor, not in memory
                // as the activity codes are.
                coll.SortDescriptor.Add(BusinessEntity.Fee, FeeAttributes.Code, SortOrder.Ascending);
                coll.Query(new Enum[] { StandardAttributes.Id, FeeAttributes.Code }, null, 0);
                foreach (Fee item in coll)
                    filter.Add(new FilterItem(item.Id, item.Code, false));
            }
            return filter;
        }

        public IFilter CreateOutlayFilter(bool loadItems = true)
        {
            // This is a boolean filter on IsOutlay with two fixed items instead of a query: value
            // 0 is labelled outlay and value 1 is labelled fee.
            var filter = new BooleanArrayINFilter(CoreStrings.ActivityOutlayOrFee, c_OutlayOrFeeActivityDefinitionKey, EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, false, null)
            {
                AsAlias = TimeSheetReportAttributes.IsOutlay,
                GroupKey = c_ActivityDefinitionFilterGroup,
                GroupName = CoreStrings.ActivityDefinitionFilterGroup
            };
            if (loadItems)
            {
                filter.Add(new FilterItem(0, CoreStrings.ActivityOutlay, false));
                filter.Add(new FilterItem(1, CoreStrings.ActivityFee, false));
            }
            return filter;
        }

        private IFilter CreateJudiciaryFilter(bool loadItems = true)
        {
            // It follows the same two-item pattern on IsLegalFees: 0 is labelled judiciary and 1
            // is labelled extrajudiciary.
            var filter = new BooleanArrayINFilter(CoreStrings.ActivityJudiciaryOrExtrajudiciary, c_JudiciaryOrExtraActivityDefinitionKey, EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsLegalFees, false, null)
            {
                AsAlias = TimeSheetReportAttributes.IsLegalFees,
                GroupKey = c_ActivityDefinitionFilterGroup,
                GroupName = CoreStrings.ActivityDefinitionFilterGroup
            };
            if (loadItems)
            {
                filter.Add(new FilterItem(0, CoreStrings.ActivityJudiciary, false));
                filter.Add(new FilterItem(1, CoreStrings.ActivityExtrajudiciary, false));
            }
            return filter;
        }

        private IFilter CreateChronoFilter(bool loadItems = true)
        {
            // Filters on the chronometer's Active flag. AsAliasOnEmpty points the empty choice at
            // the ChronoId attribute instead of ChronoActive.
            var filter = new BooleanArrayINFilter(CoreStrings.ActivityChronometer, c_ChronoKey, EventEntity.ActivityChrono, ActivityChronoAttributes.Active, true, StandardAttributes.Id)
            {
                AsAlias = TimeSheetReportAttributes.ChronoActive,
                AsAliasOnEmpty = TimeSheetReportAttributes.ChronoId,
                GroupKey = c_ActivityFilterGroup,
                GroupName = CoreStrings.ActivityFilterGroup
            };
            // As with fees, the -1 empty item is present even without loading. The loaded items
            // are 0, labelled active, and 1, labelled inactive.
            filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
            if (loadItems)
            {
                filter.Add(new FilterItem(0, CoreStrings.TxtActive, false));
                filter.Add(new FilterItem(1, CoreStrings.TxtInactive, false));
            }
            return filter;
        }

        #region Employee

        private IFilter CreateEmployeeFilter(bool loadItems = true)
        {
            // TableAlias uses the time entry actor alias from TimeSheetReport, not the matter
            // client actor alias, so the id filter applies to the time entry's actor.
            var filter = new IntArrayINFilter(CoreStrings.EmployeeClassTypeName, c_EmployeeKey, IndexedDataEntity.Actor, StandardAttributes.Id, false, null)
            {
                AsAlias = TimeSheetReportAttributes.ActorId,
                TableAlias = TimeSheetReport.c_TimeEntryActorAlias,
                GroupKey = c_ActivityFilterGroup,
                GroupName = CoreStrings.ActivityFilterGroup
            };
            if (loadItems)
            {
                var coll = new EmployeeCollection(Context);
                // Loading takes two steps: employees supply actor ids, then actors are queried by
                // those ids. Each Query result is compared to 0, and any other result skips the
                // items, so the filter is still returned, just empty.
                if (coll.Query(new Enum[] { StandardAttributes.Id, EmployeeAttributes.ActorId }) == 0)
                {
                    // The count check keeps the second query from running with an empty id list in
                    // its In criterion.
                    if (coll.Count > 0)
                    {
                        var ac = new ActorCollection(Context);
                        // Actors come back sorted by full name. Name columns for both moral and
                        // physical actors are requested along with the type, and each item's label
                        // is the actor's DisplayName.
                        ac.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.FullName, SortOrder.Ascending);
                        if (ac.Query(new Enum[] {
                            StandardAttributes.Id, MoralActorAttributes.Name, PhysicalActorAttributes.FirstName, PhysicalActorAttributes.LastName, ActorAttributes.Type },
                            new Criterion(BusinessEntity.Actor, StandardAttributes.Id, (from x in coll select x.ActorId).ToArray(), Criterion.Operators.In)
                            ) == 0)
                        {
                            foreach (Actor item in ac)
                                filter.Add(new FilterItem(item.Id, item.DisplayName, false));
                        }
                    }
                }
            }
            return filter;
        }
        #endregion
        #endregion
    }
}
