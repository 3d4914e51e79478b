/*
 * Builds and syncs the filter set for activity reports. Each filter ties a label and a key to an
 * indexed or event attribute, with a report alias and a display group. Initialize takes every
 * filter from GetDefaultFilters, which returns GetAllFilters, and adds them before the base
 * initialization runs. CreateFilter rebuilds one filter from its key. The loadItems flag decides
 * whether choice lists are queried, while fixed empty items are always added. SyncFilters hands
 * the collection to BTActivity together with FetchSrcTransId, then runs the base sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Utilities;


namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Filter collection for activity reports. For a new filter to be rebuildable by key and also
    /// present by default, it needs a key constant, a case in CreateFilter and an entry in
    /// GetAllFilters.
    /// </summary>
    public class ActivityReportFilters : FilterCollection
    {
        /// <summary>
        /// Set once by a constructor and read only by CreateAssigneeFilter. When true, the assignee
        /// choices are limited to actors that have an employee id.
        /// </summary>
        private bool EmployeesOnlyAsAssignees { get; set; }
        /// <summary>
        /// Read only in SyncFilters, where it is forwarded to BTActivity.SyncActivityReportFilters
        /// on every sync.
        /// </summary>
        public bool FetchSrcTransId { get; set; }

        #region FILTERS NAME

        // ACTIVITY
        public const string c_StartTimeActivityKey = "start_time_activity";
        /// <summary>
        /// Each key constant below is also a case label in CreateFilter, so two keys with the same
        /// value would not compile.
        /// </summary>
        public const string c_InfoBureauKey = "infobureau";
        public const string c_StatusActivityKey = "state";
        public const string c_IsSystemActivityKey = "system";
        public const string c_AssigneeActivityKey = "assignees";
        public const string c_TimetableTemplateKey = "templates";
        // ACTIVITY DEFINITION
        public const string c_CodeActivityDefinitionKey = "definitions";
        // MATTER
        public const string c_PricingModeMatterKey = "matter_pricing_mode";
        
        #region NOT IN STANDARD
        // ACTIVITY DEFINITION
        public const string c_TypeActivityDefinitionKey = "activity_def_type";
        /// <summary>
        /// These keys are handled by CreateFilter and included by GetAllFilters like the standard
        /// ones above.
        /// </summary>
        public const string c_OutlayOrFeeActivityDefinitionKey = "outlay_or_fee";
        public const string c_JudiciaryOrExtraActivityDefinitionKey = "judiciary_or_extra";
        public const string c_InvoicableActivityDefinitionKey = "code_invoicable";

        // ACTIVITY
        public const string c_InvoicedActivityKey = "invoiced";
        #endregion

        #region ACTIVITY FILTER GROUP NAME
        // ACTIVITY
        public const string c_ActivityFilterGroup = "activity";

        // ACTIVITY DEFINITION
        public const string c_ActivityDefinitionFilterGroup = "activity_def";

        // MATTER
        public const string c_MatterFilterGroup = "matter";
        /// <summary>
        /// The erds and ercs values are used both as group names and as the keys of the ERD and ERC
        /// filters in CreateFilter and in the filter constructors.
        /// </summary>
        public const string c_erdFilterGroup = "erds";
        public const string c_ercFilterGroup = "ercs";

        #endregion

        #endregion

        #region Contructors
        /// <summary>
        /// Constructors for activity report preview
        /// </summary>
        /// <param name="context"></param>
        /// <param name="matterIds">null if from Activiy Browser</param>
        public ActivityReportFilters(Context context, int[] matterIds) : base(context)
        {
            // A null matterIds limits assignee choices to employees. Any array, even an empty one,
            // lifts that limit: passing null sets true, and passing new int[0] sets false.
            EmployeesOnlyAsAssignees = matterIds == null;
        }

        /// <summary>
        /// Constructors for activity report preview
        /// </summary>
        /// <param name="context"></param>
        /// <param name="fromMatter">Is true when we are from Matter View/Tab/Browser</param>
        public ActivityReportFilters(Context context, bool fromMatter) : base(context)
        {
            // The inverse mapping of the flag: fromMatter false gives employee-only assignee
            // choices, fromMatter true loads every assignee.
            EmployeesOnlyAsAssignees = !fromMatter;
        }
        #endregion

        #region Initialize specific filters

        /// <summary>
        /// Default Initialize
        /// </summary>
        public override void Initialize(bool loadItems = true)
        {
            // The default filters are built with the same loadItems flag. When it is false, only
            // the items that are added unconditionally, such as the -1 empty entries, end up in
            // the lists.
            IEnumerable<IFilter> filters = GetDefaultFilters(loadItems);
            // GetAllFilters never returns null or an empty list here. The guard still covers a
            // GetDefaultFilters override that returns null or nothing.
            if (filters != null && filters.Any())
            {
                // The filters are added first, so they are already in the collection when
                // base.Initialize runs.
                AddRange(filters);
            }

            base.Initialize(loadItems);
        }

        /// <summary>
        /// Create new Filter
        /// </summary>
        /// <param name="key">The filter Key</param>
        /// <param name="loadItems"></param>
        /// <returns></returns>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            IFilter filter;

            // Explicit keys are matched first. The classification prefix is checked only in the
            // default branch, and any key not recognised there is passed to the base.
            switch (key)
            {
                case c_StartTimeActivityKey:
                    filter = CreateStartTimeActivityFilter();
                    break;

                case c_InfoBureauKey:
                    filter = CreateInfoBureauFilter(loadItems);
                    break;

                case c_StatusActivityKey:
                    filter = CreateStatusFilter(loadItems);
                    break;

                case c_IsSystemActivityKey:
                    filter = CreateIsSystemFilter(loadItems);
                    break;

                case c_AssigneeActivityKey:
                    filter = CreateAssigneeFilter(loadItems);
                    break;

                case c_TimetableTemplateKey:
                    filter = CreateTimetableTemplateFilter(loadItems);
                    break;

                case c_CodeActivityDefinitionKey:
                    filter = CreateActivityDefinitionCodeFilter(loadItems);
                    break;

                case c_PricingModeMatterKey:
                    filter = CreateMatterPricingFilter(loadItems);
                    break;

                #region NOT IN STANDARD

                case c_TypeActivityDefinitionKey:
                    filter = CreateActivityDefinitionTypeFilter(loadItems);
                    break;

                case c_OutlayOrFeeActivityDefinitionKey:
                    filter = CreateOutlayFeeFilter(loadItems);
                    break;

                case c_JudiciaryOrExtraActivityDefinitionKey:
                    filter = CreateJudiciaryFilter(loadItems);
                    break;

                case c_InvoicableActivityDefinitionKey:
                    filter = CreateInvoicableFilter(loadItems);
                    break;

                case c_InvoicedActivityKey:
                    filter = CreateInvoicedFilter(loadItems);
                    break;

                // The erds group constant is the ERD filter's key, so requesting it by key
                // rebuilds the matter-responsible filter.
                case c_erdFilterGroup:
                    filter = CreateERDFilter(loadItems);
                    break;

                case c_ercFilterGroup:
                    filter = CreateERCFilter(loadItems);
                    break;
                #endregion

                default:
                    // A key starting with the classification prefix is passed whole to
                    // CreateClassificationFilter, which builds one classification filter for
                    // exactly that key.
                    if (key.StartsWith(c_ClassificationFilterPrefix))
                    {
                        filter = CreateClassificationFilter(key, loadItems);
                    }
                    else
                    {
                        // Any key not recognised in this class is left to the base implementation,
                        // and its result is returned unchanged.
                        filter = base.CreateFilter(key, loadItems);
                    }
                    break;
            }

            return filter;
        }


        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            // The list order is fixed: activity, activity definition, matter, the extra filters
            // and then classifications, so callers see the filters in that order.
            List<IFilter> filters = new List<IFilter>();

            #region ACTIVITY FILTERS

            filters.Add(CreateStartTimeActivityFilter());

            // This is the only builder that can return null, which happens in single-bureau
            // contexts. That is why it is the only result checked before being added.
            IFilter infoBureauFilter = CreateInfoBureauFilter(loadItems);
            if (infoBureauFilter != null)
            {
                filters.Add(infoBureauFilter);
            }

            filters.Add(CreateStatusFilter(loadItems));

            filters.Add(CreateIsSystemFilter(loadItems));

            filters.Add(CreateAssigneeFilter(loadItems));

            filters.Add(CreateTimetableTemplateFilter(loadItems));

            #endregion

            #region ACTIVITY DEF FILTERS

            filters.Add(CreateActivityDefinitionCodeFilter(loadItems));


            #endregion

            #region MATTER FILTERS

            filters.Add(CreateMatterPricingFilter(loadItems));
            #endregion

            #region NOT IN STANDARD

            filters.Add(CreateActivityDefinitionTypeFilter(loadItems));
            filters.Add(CreateOutlayFeeFilter(loadItems));
            filters.Add(CreateJudiciaryFilter(loadItems));
            filters.Add(CreateInvoicableFilter(loadItems));
            filters.Add(CreateInvoicedFilter(loadItems));
            filters.Add(CreateERDFilter(loadItems));
            filters.Add(CreateERCFilter(loadItems));

            // One filter per activity classification, built by BTFilter with the same loadItems
            // flag. A null or empty result adds nothing.
            IEnumerable<IFilter> attributeFilters = GetAllClassificationsFilter(loadItems);

            if (attributeFilters != null && attributeFilters.Any())
            {
                filters.AddRange(attributeFilters);
            }

            #endregion

            return filters;
        }

        /// <summary>
        /// Initialize calls this virtual method, so an override changes the starting set without
        /// touching GetAllFilters. The default loadItems here is false, but Initialize passes its
        /// own flag.
        /// </summary>
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }
        #endregion

        public override void SyncFilters(Context context, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // The activity-specific sync runs first and receives FetchSrcTransId. The base sync
            // then gets the same context, search words, criteria and flag.
            BTActivity.SyncActivityReportFilters(context, this, searchWords, additionalCriteria, syncWithSearchWordsOnly, FetchSrcTransId);

            base.SyncFilters(context, searchWords, additionalCriteria, syncWithSearchWordsOnly);
        }

        #region CREATE FILTERS

        #region ACTIVITY FILTERS

        /// <summary>
        /// Takes no loadItems parameter because a date range has no choice list. The result is
        /// identical whether or not items are loaded, and it is bound to both the start time and
        /// end time attributes.
        /// </summary>
        private IFilter CreateStartTimeActivityFilter()
        {
            return new MultiDateRangeFilter("Date",
                                            c_StartTimeActivityKey,
                                            IndexedDataEntity.Activity,
                                            IndexedActivityAttributes.StartTime,
                                            IndexedActivityAttributes.EndTime)
            {
                GroupKey = c_ActivityFilterGroup,
                GroupName = CoreStrings.ActivityFilterGroup
            };
        }

        private IFilter CreateInfoBureauFilter(bool loadItems = true)
        {
            // Only multi-bureau contexts get a bureau filter. Otherwise null is returned, which
            // GetAllFilters skips and CreateFilter passes back as is.
            if (BTInfoBureau.IsMultiBureau(Context))
            {
                IntArrayINFilter infoBureauFilter = new IntArrayINFilter(CoreStrings.BureauTitle,
                                                                         c_InfoBureauKey,
                                                                         IndexedDataEntity.Matter,
                                                                         IndexedMatterAttributes.InfoBureauId,
                                                                         false){
                    AsAlias = ActivityReportAttributes.InfoBureauId,
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup
                };

                if (loadItems)
                {
                    InfoBureauCollection infobureaus = new InfoBureauCollection(Context);
                    // Only id and identifier are fetched, and the criterion is null, so every
                    // bureau is offered in the order the query returns them.
                    infobureaus.Query(new Enum[]
                    {
                        StandardAttributes.Id,
                        InfoBureauAttributes.Identifiant
                    }, null);

                    foreach (InfoBureau infobureau in infobureaus)
                    {
                        // Each bureau becomes an item whose value is its id and whose label is its
                        // identifier.
                        infoBureauFilter.Add(new FilterItem(infobureau.Id, infobureau.Identifiant, false));
                    }
                }

                return infoBureauFilter;
            }
            return null;
        }

        public IFilter CreateStatusFilter(bool loadItems = true)
        {
            // Public, so it can be built outside the collection. Its choices come from the
            // activity status classification system through PopulateSystemClassDefFilter, and only
            // when loadItems is true.
            IntArrayINFilter statusFilter = new IntArrayINFilter(CoreStrings.ActivityState,
                                                                  c_StatusActivityKey,
                                                                  IndexedDataEntity.Activity,
                                                                  IndexedActivityAttributes.State,
                                                                  true){
                AsAlias = ActivityReportAttributes.State,
                GroupKey = c_ActivityFilterGroup,
                GroupName = CoreStrings.ActivityFilterGroup
            };

            if (loadItems)
            {
                PopulateSystemClassDefFilter(statusFilter,
                                             ClassificationSystemIds.ActivityStatus,
                                             Context,
                                             false);
            }

            return statusFilter;
        }

        private IFilter CreateIsSystemFilter(bool loadItems = true)
        {
            // Declared on the definition SystemId, but the AttributeLitteral replaces the column
            // with an IS NOT NULL test, so the filter works on the presence of a system id.
            BooleanArrayINFilter activityOriginFilter = new BooleanArrayINFilter(CoreStrings.System,
                                                                                 c_IsSystemActivityKey,
                                                                                 EventEntity.ActivityDefinition,
                                                                                 ActivityDefinitionAttributes.SystemId,
                                                                                 false)
            {
                AsAlias = ActivityReportAttributes.IsSystem,
                GroupKey = c_ActivityFilterGroup,
                GroupName = CoreStrings.ActivityFilterGroup,
                AttributeLitteral = new Litteral("(event.activity_definition.system_id IS NOT NULL)")
            };

            if (loadItems)
            {
                // Yes gets value 0 and No gets 1. The invoicable and invoiced filters use the same
                // numbering, while the outlay and judiciary filters put their own two labels on 0
                // and 1.
                activityOriginFilter.Add(new FilterItem(0, CoreStrings.TxtYes, false));
                activityOriginFilter.Add(new FilterItem(1, CoreStrings.TxtNo, false));
            }

            return activityOriginFilter;
        }

        /// <summary>
        /// Virtual and public, returning the concrete IntArrayOVERLAPFilter type, so an override
        /// can change how the assignee choices are built.
        /// </summary>
        public virtual IntArrayOVERLAPFilter CreateAssigneeFilter(bool loadItems = true)
        {
            IntArrayOVERLAPFilter assigneeFilter = new IntArrayOVERLAPFilter(CoreStrings.ActivityAssignees,
                                                                              c_AssigneeActivityKey,
                                                                              IndexedDataEntity.Activity,
                                                                              IndexedActivityAttributes.AssigneeActorIds,
                                                                              true){
                AsAlias = ActivityReportAttributes.AssigneeActorIds,
                GroupKey = c_ActivityFilterGroup,
                GroupName = CoreStrings.ActivityFilterGroup
            };

            // The -1 empty item is added whatever loadItems is, before any loaded assignees, so it
            // is always the first item.
            assigneeFilter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));

            if (loadItems)
            {
                AssigneeActorReport assignees = new AssigneeActorReport(Context);

                // A null criterion leaves the load unrestricted. When EmployeesOnlyAsAssignees is
                // true, only assignees whose employee id is not null are loaded.
                Criterion criterion = null;
                if (EmployeesOnlyAsAssignees)
                {
                    criterion = new Criterion(BusinessEntity.Employee, StandardAttributes.Id, null, Criterion.Operators.IsNotNull, null);
                }

                assignees.Load(criterion, 0);

                foreach (AssigneeActorReportItem assignee in assignees)
                {
                    // Each assignee becomes an item whose value is its id and whose label is its
                    // full name, in the order Load returned them.
                    assigneeFilter.Add(new FilterItem(assignee.Id, assignee.FullName, false));
                }
            }

            return assigneeFilter;
        }

        private IFilter CreateTimetableTemplateFilter(bool loadItems = true)
        {
            IntArrayINFilter timetableTemplateFilter = new IntArrayINFilter(CoreStrings.EventTemplates,
                                                                             c_TimetableTemplateKey,
                                                                             IndexedDataEntity.Activity,
                                                                             IndexedActivityAttributes.TimeTableTemplateId,
                                                                             true){
                AsAlias = ActivityReportAttributes.TimeTableTemplateId,
                GroupKey = c_ActivityFilterGroup,
                GroupName = CoreStrings.ActivityFilterGroup
            };

            // As with assignees, the -1 empty item is present even when no templates are loaded.
            timetableTemplateFilter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));

            if (loadItems)
            {
                TimetableTemplateCollection templates = new TimetableTemplateCollection(Context);
                templates.Query(new Enum[]
                {
                    StandardAttributes.Id,
                    TimetableTemplateAttributes.Name
                }, null);

                // Templates are sorted by name in memory after the query, because the query itself
                // has no sort.
                foreach (TimetableTemplate template in templates.OrderBy(x => x.Name.Value))
                {
                    timetableTemplateFilter.Add(new FilterItem(template.Id, template.Name.Value, false));
                }
            }

            return timetableTemplateFilter;
        }
        #endregion

        #region ACTIVITY DEFINITION FILTERS

        public virtual IntArrayINFilter CreateActivityDefinitionCodeFilter(bool loadItems = true)
        {
            IntArrayINFilter definitionFilter = new IntArrayINFilter(CoreStrings.Definitions,
                                                                     c_CodeActivityDefinitionKey,
                                                                     IndexedDataEntity.Activity,
                                                                     IndexedActivityAttributes.DefinitionId,
                                                                     false){
                AsAlias = ActivityReportAttributes.DefinitionId,
                GroupKey = c_ActivityDefinitionFilterGroup,
                GroupName = CoreStrings.ActivityDefinitionFilterGroup
            };

            if (loadItems)
            {
                ActivityDefinitionCollection activityDefinitions = new ActivityDefinitionCollection(Context);
                // Only definitions with AppearOnFilterList equal to true are fetched. Color is
                // fetched as well, so each item can carry the definition's color.
                activityDefinitions.Query(new Enum[]
                {
                    StandardAttributes.Id,
                    ActivityDefinitionAttributes.Code,
                    ActivityDefinitionAttributes.AppearOnFilterList,
                    ActivityDefinitionAttributes.Color,
                }, new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.AppearOnFilterList, true, Criterion.Operators.Equal));

                // Definitions are ordered by Code in memory. Each item gets the id, the code as
                // label and the color.
                foreach (ActivityDefinition definition in activityDefinitions.OrderBy(x => x.Code))
                {
                    definitionFilter.Add(new FilterItem(definition.Id,
                                                        definition.Code,
                                                        definition.Color,
                                                        false));
                }
            }

            return definitionFilter;
        }

        #endregion

        #region MATTER FILTERS

        private IFilter CreateMatterPricingFilter(bool loadItems = true)
        {
            IntArrayINFilter pricingFilter = new IntArrayINFilter(CoreStrings.Tarification,
                                                                   c_PricingModeMatterKey,
                                                                   IndexedDataEntity.Matter,
                                                                   IndexedMatterAttributes.PricingMode,
                                                                   false){
                AsAlias = ActivityReportAttributes.PricingMode,
                GroupKey = c_MatterFilterGroup,
                GroupName = CoreStrings.MatterFilterGroup
            };

            // The empty item is added first and stays the only item if loading is skipped or no
            // pricing modes are found.
            pricingFilter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));

            if (loadItems)
            {
                // Pricing modes come from a localizable string list looked up with the filter's
                // own key. Each item's value is the mode's SystemId, not a row id, and its label
                // is the localized text.
                LocalizableStringList pricingModes = Singleton<LocalizableStringManager>.Instance.GetStringList(c_PricingModeMatterKey, Context);
                if (pricingModes != null)
                {
                    foreach (LocalizableString mode in pricingModes)
                    {
                        pricingFilter.Add(new FilterItem(mode.SystemId, mode.Value, false));
                    }
                }
            }

            return pricingFilter;
        }
        #endregion

        #region NOT IN STANDARD

        #region ACTIVITY DEF FILTERS
        public IFilter CreateActivityDefinitionTypeFilter(bool loadItems = true)
        {
            // Uses the activity definition CodeType attribute. Its choices come from the activity
            // definition type classification system when loadItems is true.
            IntArrayINFilter typeFilter = new IntArrayINFilter(CoreStrings.ActivityDefinitionCodeType,
                                                                    c_TypeActivityDefinitionKey,
                                                                    EventEntity.ActivityDefinition,
                                                                    ActivityDefinitionAttributes.CodeType,
                                                                    true){
                AsAlias = ActivityReportAttributes.CodeType,
                GroupKey = c_ActivityDefinitionFilterGroup,
                GroupName = CoreStrings.ActivityDefinitionFilterGroup
            };

            if (loadItems)
            {
                PopulateSystemClassDefFilter(typeFilter,
                                             ClassificationSystemIds.ActivityDefTypes,
                                             Context,
                                             false);
            }

            return typeFilter;
        }


        public IFilter CreateOutlayFeeFilter(bool loadItems = true)
        {
            // No AttributeLitteral is set, so the IsOutlay attribute is used directly. Value 0 is
            // labelled outlay and 1 fee.
            BooleanArrayINFilter outlayFeeFilter = new BooleanArrayINFilter(CoreStrings.ActivityOutlayOrFee,
                                                                                c_OutlayOrFeeActivityDefinitionKey,
                                                                                EventEntity.ActivityDefinition,
                                                                                ActivityDefinitionAttributes.IsOutlay,
                                                                                false){
                AsAlias = ActivityReportAttributes.IsOutlay,
                GroupKey = c_ActivityDefinitionFilterGroup,
                GroupName = CoreStrings.ActivityDefinitionFilterGroup
            };

            if (loadItems)
            {
                outlayFeeFilter.Add(new FilterItem(0, CoreStrings.ActivityOutlay, false));
                outlayFeeFilter.Add(new FilterItem(1, CoreStrings.ActivityFee, false));
            }

            return outlayFeeFilter;
        }


        private IFilter CreateJudiciaryFilter(bool loadItems = true)
        {
            // Filters directly on the IsLegalFees attribute. Value 0 is labelled judiciary and 1
            // extrajudiciary.
            BooleanArrayINFilter judiciaryOrExtrajudiciaryFilter = new BooleanArrayINFilter(CoreStrings.ActivityJudiciaryOrExtrajudiciary,
                                                                                                c_JudiciaryOrExtraActivityDefinitionKey,
                                                                                                EventEntity.ActivityDefinition,
                                                                                                ActivityDefinitionAttributes.IsLegalFees,
                                                                                                false){
                AsAlias = ActivityReportAttributes.IsLegalFee,
                GroupKey = c_ActivityDefinitionFilterGroup,
                GroupName = CoreStrings.ActivityDefinitionFilterGroup
            };

            if (loadItems)
            {
                judiciaryOrExtrajudiciaryFilter.Add(new FilterItem(0, CoreStrings.ActivityJudiciary, false));
                judiciaryOrExtrajudiciaryFilter.Add(new FilterItem(1, CoreStrings.ActivityExtrajudiciary, false));
            }

            return judiciaryOrExtrajudiciaryFilter;
        }

        public IFilter CreateInvoicableFilter(bool loadItems = true)
        {
            // Filters directly on the IsFacturable attribute, with the same Yes 0 and No 1 items
            // as the system filter.
            BooleanArrayINFilter invoicableFilter = new BooleanArrayINFilter(CoreStrings.ActivityInvoicable,
                                                                                  c_InvoicableActivityDefinitionKey,
                                                                                  EventEntity.ActivityDefinition,
                                                                                  ActivityDefinitionAttributes.IsFacturable,
                                                                                  false){
                AsAlias = ActivityReportAttributes.IsFacturable,
                GroupKey = c_ActivityDefinitionFilterGroup,
                GroupName = CoreStrings.ActivityDefinitionFilterGroup
            };

            if (loadItems)
            {
                invoicableFilter.Add(new FilterItem(0, CoreStrings.TxtYes, false));
                invoicableFilter.Add(new FilterItem(1, CoreStrings.TxtNo, false));
            }

            return invoicableFilter;
        }
        #endregion


        #region ACTIVITY FILTERS
        private IFilter CreateInvoicedFilter(bool loadItems = true)
        {
            // Like the system filter, it declares an attribute and then overrides it with a
            // literal. Here the test is whether the indexed activity's invoice_id is set.
            BooleanArrayINFilter invoicedFilter = new BooleanArrayINFilter(CoreStrings.ActivityInvoiced,
                                                                                c_InvoicedActivityKey,
                                                                                IndexedDataEntity.Activity,
                                                                                IndexedActivityAttributes.InvoiceId,
                                                                                false){
                AsAlias = ActivityReportAttributes.InvoiceId,
                GroupKey = c_ActivityFilterGroup,
                GroupName = CoreStrings.ActivityFilterGroup,
                AttributeLitteral = new Litteral("(indexed_data.activity.invoice_id IS NOT NULL)")
            };

            if (loadItems)
            {
                invoicedFilter.Add(new FilterItem(0, CoreStrings.TxtYes, false));
                invoicedFilter.Add(new FilterItem(1, CoreStrings.TxtNo, false));
            }

            return invoicedFilter;
        }

        #endregion

        #region ATTRIBUTES FILTERS
        private IFilter CreateClassificationFilter(string key, bool loadItems = true)
        {
            // The whole key is forwarded together with the activity classification item and
            // definition attributes and their report aliases. The trailing null and true are
            // passed through unchanged.
            return CreateClassifFilter(key, IndexedDataEntity.Activity, IndexedActivityAttributes.ClassificationItemIds,
                                                            IndexedActivityAttributes.ClassificationDefIds, Context, loadItems, 
                                                            ActivityReportAttributes.ClassificationItemIds, ActivityReportAttributes.ClassificationDefIds, null, true);
        }

        private IEnumerable<IFilter> GetAllClassificationsFilter(bool loadItems = false)
        {
            // Limited to the class id of Activity, so only classifications defined for activities
            // produce filters.
            return BTFilter.CreateAllClassificationFilters(new int[] { ClassIds.Get(typeof(Activity)) },
                IndexedDataEntity.Activity, IndexedActivityAttributes.ClassificationItemIds, IndexedActivityAttributes.ClassificationDefIds,
                Context, loadItems, ActivityReportAttributes.ClassificationItemIds, ActivityReportAttributes.ClassificationDefIds);
        }
        #endregion


        #region Matter & ERD/ERC

        /// <summary>
        /// Has no access modifier, so it is private. It filters on the matter ResponsibleId while
        /// sitting in the activity filter group, and its key is the erds constant.
        /// </summary>
        IFilter CreateERDFilter(bool loadsItems = true)
        {
            IntArrayINFilter erdFilter =
                new IntArrayINFilter(CoreStrings.MatterRoleMatterResponsible,
                                     c_erdFilterGroup,
                                     IndexedDataEntity.Matter,
                                     IndexedMatterAttributes.ResponsibleId,
                                     true)
                {
                    AsAlias = ActivityReportAttributes.MatterResponsibleId,
                    GroupKey = c_ActivityFilterGroup,
                    GroupName = CoreStrings.ActivityFilterGroup
                };

            erdFilter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));

            if (loadsItems)
            {
                IndexedMatterCollection ims = new IndexedMatterCollection(Context);
                // Collects the responsible ids found on indexed matters. When the list is null or
                // empty, the filter keeps only the -1 empty item.
                List<int> ids = ims.GetIds(IndexedMatterAttributes.ResponsibleId, null, true);

                if (ids != null && ids.Count > 0)
                {
                    IndexedActorCollection iacs = new IndexedActorCollection(Context);
                    // Here the sort is ascending by actor name inside the query, unlike templates
                    // and definitions, which are sorted in memory.
                    iacs.SortDescriptor.Add(IndexedDataEntity.Actor, IndexedActorAttributes.Name, SortOrder.Ascending, SortNullOptions.Default);

                    // Only actors whose ids were found on matters are queried. On any status other
                    // than Success, no actor items are added and the empty item stays alone.
                    if (iacs.Query(new Enum[] { StandardAttributes.Id, 
                                                  IndexedActorAttributes.Name }, 
                                     new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In)) == Status.Success)
                    {
                        foreach (IndexedActor item in iacs.Cast<IndexedActor>())
                        {
                            // Each actor becomes an item whose value is the actor id and whose
                            // label is the indexed name.
                            erdFilter.Add(new FilterItem(item.Id, item.Name, false));
                        }
                    }
                }
            }

            return erdFilter;
        }

        /// <summary>
        /// Same steps as CreateERDFilter, but it reads the matter ERCActorId, uses the ercs key and
        /// has the client-responsible label and alias.
        /// </summary>
        IFilter CreateERCFilter(bool loadsItems = true)
        {
            IntArrayINFilter ercFilter =
                new IntArrayINFilter(CoreStrings.MatterRoleClientResponsible,
                                     c_ercFilterGroup,
                                     IndexedDataEntity.Matter,
                                     IndexedMatterAttributes.ERCActorId,
                                     true)
                {
                    AsAlias = ActivityReportAttributes.MatterClientResponsibleId,
                    GroupKey = c_ActivityFilterGroup,
                    GroupName = CoreStrings.ActivityFilterGroup
                };

            ercFilter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));

            if (loadsItems)
            {
                IndexedMatterCollection ims = new IndexedMatterCollection(Context);
                // Collects the ERC actor ids found on indexed matters. An empty or null result
                // leaves only the empty item.
                List<int> ids = ims.GetIds(IndexedMatterAttributes.ERCActorId, null, true);

                if (ids != null && ids.Count > 0)
                {
                    IndexedActorCollection iacs = new IndexedActorCollection(Context);
                    iacs.SortDescriptor.Add(IndexedDataEntity.Actor, IndexedActorAttributes.Name, SortOrder.Ascending, SortNullOptions.Default);

                    // Queries actors restricted to the ids collected above, sorted by name in the
                    // query. A failed query leaves the filter with only the empty item.
                    if (iacs.Query(new Enum[] { StandardAttributes.Id, 
                                                  IndexedActorAttributes.Name }, 
                                     new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In)) == Status.Success)
                    {
                        foreach (IndexedActor item in iacs.Cast<IndexedActor>())
                        {
                            ercFilter.Add(new FilterItem(item.Id, item.Name, false));
                        }
                    }
                }
            }

            return ercFilter;
        }

        #endregion

        #endregion

        #endregion 
    }
}
