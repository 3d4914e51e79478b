/*
 * Builds the report filter set for corporate matters: keyed filters on matter fields, date ranges,
 * corporation details, classifications and reference roles. Each key constant maps in CreateFilter
 * to one private or public factory, and GetAllFilters and GetDefaultFilters call the same
 * factories in one fixed order. Most factories return null when the user lacks read access to the
 * feature property they expose, and AddIfNotNull drops those filters from the lists. When
 * loadItems is true, a factory also queries its selectable items: actors, localizable string
 * lists, bureaux or classification definitions. Initialize, SyncFilters and SaveFilters add
 * matter-specific steps and then defer to the base collection.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Inherits FilterCollection and exposes a public factory for each key the switch in
    /// CreateFilter handles; the keys must stay distinct, because one key string selects one
    /// factory.
    /// </summary>
    public class CorpoMatterReportFilters : FilterCollection
    {
        /// <summary>
        /// Key of the filter built from CustomAssignees; SaveFilters puts it into every saved
        /// selection list that exists.
        /// </summary>
        public const string c_CustomAssigneesKey      = "custom_assignees";
        /// <summary>
        /// The combined range filter uses both matter start and matter end, while the next two keys
        /// each filter on one of those dates.
        /// </summary>
        public const string c_StartEndTimeMatterKey   = "start_end_time_matter";
        public const string c_StartTimeMatterKey      = "start_time_matter";
        public const string c_EndTimeMatterKey        = "end_time_matter";
        public const string c_MatterPriceModeKey      = "price_mode";
        public const string c_MatterStateKey          = "state";
        public const string c_ResponsibleKey          = "responsibles";
        public const string c_AssigneesKey            = "assignees";
        public const string c_InfoBureauKey           = "infobureau";
        public const string c_ChinaWallKey            = "chinawall";

        /// <summary>
        /// These five keys filter on corporation data rather than matter data and are grouped under
        /// c_InfoCorpoFilterGroup.
        /// </summary>
        public const string c_LegalFormKey            = "legal_form";
        public const string c_CurrentLegalSystemKey   = "current_legal_system";
        public const string c_InitialLegalSystemKey   = "initial_legal_system";
        public const string c_FinancialYearEndKey     = "financial_year_end";
        public const string c_ConstitutionDateKey     = "constitution_date";

        /// <summary>
        /// Group keys used to sort filters into two sections: matter fields and corporation
        /// information.
        /// </summary>
        public const string c_MatterFilterGroup = "matter";
        public const string c_InfoCorpoFilterGroup = "infocorpo";

        public CorpoMatterReportFilters(Context context) : base(context) { }

        /// <summary>
        /// Actor ids for the custom assignees filter; when null or empty,
        /// CreateCustomAssigneesFilter returns null and that filter is left out of every list.
        /// </summary>
        public int[] CustomAssignees { get; set; }

        /// <summary>
        /// Class ids of the four matter types; classification filters are limited to these ids, and
        /// the array is built once per process by the static constructor.
        /// </summary>
        private static readonly int[] m_ObjectClassIds;

        /// <summary>
        /// Runs once, before the type is first used, so m_ObjectClassIds is filled before any
        /// instance can build a classification filter.
        /// </summary>
        static CorpoMatterReportFilters()
        {
            m_ObjectClassIds = new int[]
            {
                ClassIds.Get(typeof(Matter)),
                ClassIds.Get(typeof(CorporateBookMatter)),
                ClassIds.Get(typeof(DevMatter)),
                ClassIds.Get(typeof(FormMatter)),
            };
        }

        /// <summary>
        /// Adds the default filters before the base initialization runs, so the base step sees a
        /// collection that already holds them; filters denied by permissions are never added.
        /// </summary>
        public override void Initialize(bool loadItems = true)
        {
            var defaultFilters = GetDefaultFilters(loadItems);
            // GetDefaultFilters always returns a List here, but the null check keeps Initialize
            // working if an override returns null.
            if (defaultFilters != null && defaultFilters.Any())
                AddRange(defaultFilters);

            base.Initialize(loadItems);
        }

        /// <summary>
        /// Builds one filter from its key; it returns null when the factory returns null, for
        /// example on a permission denial or an empty CustomAssignees.
        /// </summary>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                case c_CustomAssigneesKey: return CreateCustomAssigneesFilter(loadItems);
                case c_StartEndTimeMatterKey: return CreateStartEndTimeMatterFilter();
                case c_StartTimeMatterKey: return CreateStartTimeMatterFilter();
                case c_EndTimeMatterKey: return CreateEndTimeMatterFilter();
                case c_ConstitutionDateKey: return CreateConstitutionDateFilter();
                case c_FinancialYearEndKey: return CreateFinancialYearEndFilter();
                case c_MatterPriceModeKey: return CreateMatterPriceModeFilter(loadItems);
                case c_MatterStateKey: return CreateStatusFilter(loadItems);
                case c_ResponsibleKey: return CreateResponsibleFilter(loadItems);
                case c_AssigneesKey: return CreateAssigneeFilter(loadItems);
                case c_InfoBureauKey: return CreateInfoBureauFilter(loadItems);
                case c_ChinaWallKey: return CreateChinaWallFilter(loadItems);
                case c_LegalFormKey: return CreateLegalFormFilter(loadItems);
                case c_CurrentLegalSystemKey: return CreateCurrentLegalSystemFilter(loadItems);
                case c_InitialLegalSystemKey: return CreateInitialLegalSystemFilter(loadItems);
                // Keys that match no constant are tested by prefix: "classification prefix +
                // suffix" goes to CreateClassificationFilter with the full key, and any key
                // starting with "refrole" becomes a reference role filter.
                default:
                    {
                        if (key.StartsWith(c_ClassificationFilterPrefix))
                            return CreateClassificationFilter(key, loadItems);
                        if (key.StartsWith("refrole"))
                            return CreateReferenceRoleFilter(key, "refrole", "refrole", null, null);
                    }
                    // Any other key falls through to the base factory, so keys handled higher up
                    // in the hierarchy still resolve.
                    break;
            }

            return base.CreateFilter(key, loadItems);
        }

        /// <summary>
        /// Lists every filter the user may choose: the fifteen keyed filters in switch order, then
        /// classification filters, then reference role filters; items load only when loadItems is
        /// true, and by default they don't.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var allFilters = new List<IFilter>();

            // Each factory may return null (permission denied, or CustomAssignees empty), and
            // AddIfNotNull drops it, so the list length depends on the user's rights.
            allFilters.AddIfNotNull(CreateCustomAssigneesFilter(loadItems));
            allFilters.AddIfNotNull(CreateStartEndTimeMatterFilter());
            allFilters.AddIfNotNull(CreateStartTimeMatterFilter());
            allFilters.AddIfNotNull(CreateEndTimeMatterFilter());
            allFilters.AddIfNotNull(CreateConstitutionDateFilter());
            allFilters.AddIfNotNull(CreateFinancialYearEndFilter());
            allFilters.AddIfNotNull(CreateMatterPriceModeFilter(loadItems));
            allFilters.AddIfNotNull(CreateStatusFilter(loadItems));
            allFilters.AddIfNotNull(CreateResponsibleFilter(loadItems));
            allFilters.AddIfNotNull(CreateAssigneeFilter(loadItems));
            allFilters.AddIfNotNull(CreateInfoBureauFilter(loadItems));
            allFilters.AddIfNotNull(CreateChinaWallFilter(loadItems));
            allFilters.AddIfNotNull(CreateLegalFormFilter(loadItems));
            allFilters.AddIfNotNull(CreateCurrentLegalSystemFilter(loadItems));
            allFilters.AddIfNotNull(CreateInitialLegalSystemFilter(loadItems));

            //Classification
            IEnumerable<ClassificationFilter> classificationFilters = GetAllClassificationsFilter(loadItems);
            if (classificationFilters != null && classificationFilters.Any())
                allFilters.AddRange(classificationFilters);

            //Role référence
            IEnumerable<IFilter> referenceRoleFilters = GetAllReferenceRolesFilter("refrole", null, null);
            if (referenceRoleFilters != null && referenceRoleFilters.Any())
                allFilters.AddRange(referenceRoleFilters);

            return allFilters;
        }

        /// <summary>
        /// Has the same content and order as GetAllFilters but without reference role filters;
        /// Initialize uses this list to fill the collection.
        /// </summary>
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            var defaultFilters = new List<IFilter>();

            defaultFilters.AddIfNotNull(CreateCustomAssigneesFilter(loadItems));
            defaultFilters.AddIfNotNull(CreateStartEndTimeMatterFilter());
            defaultFilters.AddIfNotNull(CreateStartTimeMatterFilter());
            defaultFilters.AddIfNotNull(CreateEndTimeMatterFilter());
            defaultFilters.AddIfNotNull(CreateConstitutionDateFilter());
            defaultFilters.AddIfNotNull(CreateFinancialYearEndFilter());
            defaultFilters.AddIfNotNull(CreateMatterPriceModeFilter(loadItems));
            defaultFilters.AddIfNotNull(CreateStatusFilter(loadItems));
            defaultFilters.AddIfNotNull(CreateResponsibleFilter(loadItems));
            defaultFilters.AddIfNotNull(CreateAssigneeFilter(loadItems));
            defaultFilters.AddIfNotNull(CreateInfoBureauFilter(loadItems));
            defaultFilters.AddIfNotNull(CreateChinaWallFilter(loadItems));
            defaultFilters.AddIfNotNull(CreateLegalFormFilter(loadItems));
            defaultFilters.AddIfNotNull(CreateCurrentLegalSystemFilter(loadItems));
            defaultFilters.AddIfNotNull(CreateInitialLegalSystemFilter(loadItems));

            //Classification
            IEnumerable<ClassificationFilter> classificationFilters = GetAllClassificationsFilter(loadItems);
            if (classificationFilters != null && classificationFilters.Any())
                defaultFilters.AddRange(classificationFilters);

            return defaultFilters;
        }

        /// <summary>
        /// Lets BTMatter update this collection first, then runs the base sync with the same
        /// arguments, so the base step works on the matter-specific result.
        /// </summary>
        public override void SyncFilters(Context context, string[] searchWords = null,
            ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            BTMatter.SyncCorpoMatterReportFilters(context, this, searchWords, additionalCriteria, syncWithSearchWordsOnly);

            base.SyncFilters(context, searchWords, additionalCriteria, syncWithSearchWordsOnly);
        }

        /// <summary>
        /// Ensures the custom assignees key is saved as selected: ["state","assignees"] becomes
        /// ["custom_assignees","state","assignees"], while a list that already holds the key is
        /// left alone, so no duplicate appears.
        /// </summary>
        public override Status SaveFilters(FilterCollectionSettings settings)
        {
            // A null SelectedFilters is passed to the base unchanged.
            if (settings.SelectedFilters != null && !settings.SelectedFilters.Contains(c_CustomAssigneesKey))
                settings.SelectedFilters.Insert(0, c_CustomAssigneesKey);

            return base.SaveFilters(settings);
        }

        /// <summary>
        /// Builds a filter with one item per actor in CustomAssignees; it returns null when there
        /// are none, so callers must allow a missing filter.
        /// </summary>
        private ImpliquedMatterFilter CreateCustomAssigneesFilter(bool loadItems = true)
        {
            if (CustomAssignees == null || CustomAssignees.Length == 0)
                return null;

            var filter = new ImpliquedMatterFilter(CoreStrings.RecognizedCaseworkersFilterText,
                c_CustomAssigneesKey)
            {
                CustomAssignees = CustomAssignees,
                GroupKey = c_MatterFilterGroup,
                GroupName = CoreStrings.MatterFilterGroup,
            };

            // Without loadItems the filter is returned empty but still carries CustomAssignees.
            if (loadItems)
            {
                // The empty item uses id -1, which no actor id is expected to match, so it sits
                // apart from the real entries and comes first.
                filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));

                var actors = new IndexedActorCollection(Context);
                // Loads only the actors whose id is in CustomAssignees; ids with no matching actor
                // produce no item.
                actors.Load(new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id,
                    CustomAssignees.ToArray(), Criterion.Operators.In));

                foreach (IndexedActor actor in actors.OfType<IndexedActor>())
                {
                    // Items are marked HasMatches up front, unlike the other filters here, whose
                    // items are built without that flag.
                    filter.Add(new FilterItem(actor.Id, actor.Name, false)
                    {
                        HasMatches = true
                    });
                }
            }

            return filter;
        }

        /// <summary>
        /// Returns null unless the user can read both matter start and matter end, since the range
        /// covers both dates.
        /// </summary>
        private IFilter CreateStartEndTimeMatterFilter()
        {
            if (!PermissionManager.Instance.HasAccess(FeatureIds.MatterStartProperty, BTFeaturePermission.Actions.Read, Context)
                || !PermissionManager.Instance.HasAccess(FeatureIds.MatterEndProperty, BTFeaturePermission.Actions.Read, Context))
                return null;

            return new MultiDateRangeFilter(CoreStrings.MatterActiveDateRange,
                c_StartEndTimeMatterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.Start,
                IndexedMatterAttributes.End)
            {
                GroupKey = c_MatterFilterGroup,
                GroupName = CoreStrings.MatterFilterGroup,
            };
        }

        /// <summary>
        /// Range filter on matter start alone; it needs read access to the start property only.
        /// </summary>
        private IFilter CreateStartTimeMatterFilter()
        {
            if (!PermissionManager.Instance.HasAccess(FeatureIds.MatterStartProperty, BTFeaturePermission.Actions.Read, Context))
                return null;

            return new DateRangeFilter(CoreStrings.OpenedAtFilter,
                c_StartTimeMatterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.Start)
            {
                GroupKey = c_MatterFilterGroup,
                GroupName = CoreStrings.MatterFilterGroup,
            };
        }

        /// <summary>
        /// Range filter on matter end alone; it needs read access to the end property only.
        /// </summary>
        private IFilter CreateEndTimeMatterFilter()
        {
            if (!PermissionManager.Instance.HasAccess(FeatureIds.MatterEndProperty, BTFeaturePermission.Actions.Read, Context))
                return null;

            return new DateRangeFilter(CoreStrings.ClosedAtFilter,
                c_EndTimeMatterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.End)
            {
                GroupKey = c_MatterFilterGroup,
                GroupName = CoreStrings.MatterFilterGroup,
            };
        }

        /// <summary>
        /// Filters on the actor's start date, through the table alias "corpo_actor", so the date
        /// comes from the corporation's actor row; no permission check applies.
        /// </summary>
        private IFilter CreateConstitutionDateFilter()
        {
            var constitutionDateFilter = CoreStrings.Txt_CorpoConstitutionStart;

            return new DateRangeFilter(constitutionDateFilter, c_ConstitutionDateKey, IndexedDataEntity.Actor, IndexedActorAttributes.Start)
            {
                TableAlias = "corpo_actor",
                GroupKey = c_InfoCorpoFilterGroup,
                GroupName = CoreStrings.CorporationInfoClassTypeName,
            };
        }

        /// <summary>
        /// Filters by day of year on the financial year end, so the year is ignored; Context is set
        /// on the filter itself, as no other filter here does.
        /// </summary>
        private IFilter CreateFinancialYearEndFilter()
        {
            var constitutionDateFilter = CoreStrings.FinancialYearEndFilter;

            return new DayOfYearRangeFilter(constitutionDateFilter, c_FinancialYearEndKey,
                IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.FinancialYearEnd)
            {
                Context = Context,
                GroupKey = c_InfoCorpoFilterGroup,
                GroupName = CoreStrings.CorporationInfoClassTypeName,
            };
        }

        /// <summary>
        /// Pricing mode filter; it matches the matter's PricingMode against the selected ids and is
        /// exposed in the report under the PricingMode alias.
        /// </summary>
        public IntArrayINFilter CreateMatterPriceModeFilter(bool loadItems = true)
        {
            if (!PermissionManager.Instance.HasAccess(FeatureIds.MatterTarificationProperty, BTFeaturePermission.Actions.Read, Context))
                return null;

            var pricingModeFilter = new IntArrayINFilter(CoreStrings.Tarification,
                c_MatterPriceModeKey, IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, false)
            {
                GroupKey = c_MatterFilterGroup,
                GroupName = CoreStrings.MatterFilterGroup,
                AsAlias = CorpoMatterReportAttributes.PricingMode
            };

            if (loadItems)
            {
                // Items come from the "matter_pricing_mode" string list and are keyed by SystemId,
                // not Id, so saved selections refer to the system ids.
                LocalizableStringList pricingModeList = LocalizableStringManager.Instance.GetStringList("matter_pricing_mode", Context);

                pricingModeFilter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
                // A null list leaves the filter with the empty item only.
                if (pricingModeList != null)
                {
                    foreach (LocalizableString pricing in pricingModeList)
                    {
                        pricingModeFilter.Add(
                            new FilterItem(pricing.SystemId, pricing.Value, false));
                    }
                }
            }

            return pricingModeFilter;
        }

        /// <summary>
        /// Status filter; its items come from the MatterStatus classification system through
        /// PopulateSystemClassDefFilter, with false passed as the last argument.
        /// </summary>
        public IntArrayINFilter CreateStatusFilter(bool loadItems = true)
        {
            if (!PermissionManager.Instance.HasAccess(FeatureIds.MatterStateProperty, BTFeaturePermission.Actions.Read, Context))
                return null;

            var stateFilter = new IntArrayINFilter(CoreStrings.TxtStatus,
                c_MatterStateKey, IndexedDataEntity.Matter, IndexedMatterAttributes.MatterState, false)
            {
                GroupKey = c_MatterFilterGroup,
                GroupName = CoreStrings.MatterFilterGroup,
                AsAlias = CorpoMatterReportAttributes.MatterState
            };

            if (loadItems)
            {
                PopulateSystemClassDefFilter(stateFilter,
                    ClassificationSystemIds.MatterStatus, Context, false);
            }

            return stateFilter;
        }

        /// <summary>
        /// Responsible filter; its items are every employee's actor, sorted by full name, shown by
        /// display name.
        /// </summary>
        public IntArrayINFilter CreateResponsibleFilter(bool loadItems = true)
        {
            if (!PermissionManager.Instance.HasAccess(FeatureIds.MatterResponsibleProperty, BTFeaturePermission.Actions.Read, Context))
                return null;

            var filter = new IntArrayINFilter(CoreStrings.Responsible,
                c_ResponsibleKey, IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, false)
            {
                GroupKey = c_MatterFilterGroup,
                GroupName = CoreStrings.MatterFilterGroup,
                AsAlias = CorpoMatterReportAttributes.ResponsibleId
            };

            if (loadItems)
            {
                var employeeCollection = new EmployeeCollection(Context);
                // Employees are queried first to collect their actor ids; items are added only if
                // both Query calls return 0 and at least one employee exists, otherwise the filter
                // stays empty.
                if (employeeCollection.Query(
                    StandardAttributes.Id, EmployeeAttributes.ActorId) == 0
                    && employeeCollection.Count > 0)
                {
                    var actorCollection = new ActorCollection(Context);
                    actorCollection.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.FullName, SortOrder.Ascending);
                    // The type and name columns are loaded so DisplayName can be built for both
                    // moral and physical actors.
                    if (actorCollection.Query(StandardAttributes.Id, MoralActorAttributes.Name, PhysicalActorAttributes.FirstName,
                        PhysicalActorAttributes.LastName, ActorAttributes.Type,
                        new Criterion(BusinessEntity.Actor, StandardAttributes.Id,
                        employeeCollection.Select(x => x.ActorId).ToArray(), Criterion.Operators.In)) == 0)
                    {
                        foreach (Actor actor in actorCollection)
                        {
                            filter.Add(new FilterItem(actor.Id, actor.DisplayName, false));
                        }
                    }
                }
            }

            return filter;
        }

        /// <summary>
        /// Builds one classification filter from a prefixed key, limited to the four matter class
        /// ids in m_ObjectClassIds; it returns null without classification read access.
        /// </summary>
        public ClassificationFilter CreateClassificationFilter(string key, bool loadItems = true)
        {
            if (!PermissionManager.Instance.HasAccess(FeatureIds.MatterClassificationsProperty, BTFeaturePermission.Actions.Read, Context))
                return null;

            return CreateClassifFilter(key,IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationItemIds, 
                IndexedMatterAttributes.ClassificationDefIds, Context, loadItems,  CorpoMatterReportAttributes.ClassificationItemIds, 
                CorpoMatterReportAttributes.ClassificationDefIds, null, true, m_ObjectClassIds, c_ClassificationFilterPrefix, 
                c_ClassificationFilterPrefix);
        }

        /// <summary>
        /// Assignee filter over the multi-valued AssigneeIds attribute; it returns null unless both
        /// permission checks pass.
        /// </summary>
        public IntArrayOVERLAPFilter CreateAssigneeFilter(bool loadItems = true)
        {
            if (!PermissionManager.Instance.HasAccess(FeatureIds.MatterTarificationProperty, BTFeaturePermission.Actions.Read, Context)
                || !PermissionManager.Instance.HasAccess(FeatureIds.MatterAssigneeProperty, BTFeaturePermission.Actions.Read, Context))
                return null;

            var filter = new IntArrayOVERLAPFilter(CoreStrings.MatterAssignee,
                c_AssigneesKey, IndexedDataEntity.Matter, IndexedMatterAttributes.AssigneeIds, false)
            {
                GroupKey = c_MatterFilterGroup,
                GroupName = CoreStrings.MatterFilterGroup,
                AsAlias = CorpoMatterReportAttributes.AssigneeIds
            };

            if (loadItems)
            {
                // Loads items the same way as CreateResponsibleFilter: employee actor ids, then
                // those actors sorted by full name, and only when both Query calls return 0 and at
                // least one employee exists.
                var employeeCollection = new EmployeeCollection(Context);
                if (employeeCollection.Query(StandardAttributes.Id,
                        EmployeeAttributes.ActorId) == 0 && employeeCollection.Count > 0)
                {
                    var actorCollection = new ActorCollection(Context);
                    actorCollection.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.FullName, SortOrder.Ascending);
                    if (actorCollection.Query(StandardAttributes.Id, MoralActorAttributes.Name, PhysicalActorAttributes.FirstName,
                        PhysicalActorAttributes.LastName, ActorAttributes.Type,
                        new Criterion(BusinessEntity.Actor, StandardAttributes.Id,
                        employeeCollection.Select(x => x.ActorId).ToArray(), Criterion.Operators.In)) == 0)
                    {
                        foreach (Actor actor in actorCollection)
                        {
                            filter.Add(new FilterItem(actor.Id, actor.DisplayName, false));
                        }
                    }
                }
            }

            return filter;
        }

        /// <summary>
        /// Bureau filter; it exists only in multi-bureau setups where the user can read the matter
        /// office property.
        /// </summary>
        public IntArrayINFilter CreateInfoBureauFilter(bool loadItems = true)
        {
            if (!BTInfoBureau.IsMultiBureau(Context)
                || !PermissionManager.Instance.HasAccess(FeatureIds.MatterOfficeProperty, BTFeaturePermission.Actions.Read, Context))
            {
                return null;
            }

            var filter = new IntArrayINFilter(CoreStrings.BureauTitle,
                c_InfoBureauKey, IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, false)
            {
                GroupKey = c_MatterFilterGroup,
                GroupName = CoreStrings.MatterFilterGroup,
                AsAlias = CorpoMatterReportAttributes.InfoBureauId
            };

            if (loadItems)
            {
                var infobureaux = new InfoBureauCollection(Context);
                // The return value of Query is not checked; each bureau loaded becomes an item
                // labelled by its Identifiant, and no empty item is added.
                infobureaux.Query(StandardAttributes.Id, InfoBureauAttributes.Identifiant);
                foreach (InfoBureau infobureau in infobureaux)
                {
                    filter.Add(new FilterItem(infobureau.Id, infobureau.Identifiant, false));
                }
            }

            return filter;
        }

        /// <summary>
        /// Restricted-access filter on IsRestricted, with two fixed items.
        /// </summary>
        public BooleanArrayINFilter CreateChinaWallFilter(bool loadItems = true)
        {
            if (!PermissionManager.Instance.HasAccess(FeatureIds.MatterChinaWallProperty, BTFeaturePermission.Actions.Read, Context))
                return null;

            var filter = new BooleanArrayINFilter(CoreStrings.MatterChinaWall,
                c_ChinaWallKey, IndexedDataEntity.Matter, IndexedMatterAttributes.IsRestricted, false)
            {
                GroupKey = c_MatterFilterGroup,
                GroupName = CoreStrings.MatterFilterGroup,
                AsAlias = CorpoMatterReportAttributes.IsRestricted
            };

            if (loadItems)
            {
                // The value 0 is labelled Yes and 1 is labelled No; these ids go into the filter
                // criteria as they stand.
                filter.Add(new FilterItem(0, CoreStrings.TxtYes, false));
                filter.Add(new FilterItem(1, CoreStrings.TxtNo, false));
            }

            return filter;
        }

        /// <summary>
        /// Returns an empty list without classification read access, so callers can call Any on it
        /// without a null check; otherwise BTFilter builds one filter per classification for the
        /// four matter class ids, each allowing an empty item.
        /// </summary>
        public IEnumerable<ClassificationFilter> GetAllClassificationsFilter(bool loadItems = false)
        {
            var allClassificationsFilter = new List<ClassificationFilter>();
            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterClassificationsProperty, BTFeaturePermission.Actions.Read, Context))
            {
                return BTFilter.CreateAllClassificationFilters(
                    m_ObjectClassIds, 
                    IndexedDataEntity.Matter, 
                    IndexedMatterAttributes.ClassificationItemIds,
                    IndexedMatterAttributes.ClassificationDefIds,                    
                    Context, 
                    loadItems, 
                    CorpoMatterReportAttributes.ClassificationItemIds,
                    CorpoMatterReportAttributes.ClassificationDefIds, 
                    allowEmptyItem: true);
            }

            return allClassificationsFilter;
        }

        /// <summary>
        /// Legal form filter on the corporation info; it has no permission check, and the
        /// LocalizableStringFilter it builds is returned through its IntArrayINFilter base type.
        /// </summary>
        public IntArrayINFilter CreateLegalFormFilter(bool loadItems = true)
        {
            var filter = new LocalizableStringFilter(CoreStrings.Txt_CorpoLegalForm,
                c_LegalFormKey, IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.LegalFormId, true)
            {
                GroupKey = c_InfoCorpoFilterGroup,
                GroupName = CoreStrings.CorporationInfoClassTypeName,
                AsAlias = CorpoMatterReportAttributes.LegalFormValue
            };

            // The empty item is added even when loadItems is false, with id int.MinValue rather
            // than the -1 used by matter filters.
            filter.Add(new EmptyFilterItem(int.MinValue, CoreStrings.EmptyFilterItemName));

            if (loadItems)
            { 
                // Items come from the "corpo_legal_form" list and are keyed by each string's Id.
                var legalform = LocalizableStringManager.Instance.GetStringList("corpo_legal_form", Context);
                foreach (LocalizableString lf in legalform)
                {
                    filter.Add(new FilterItem(lf.Id, lf.Value, false));
                }
            }

            return filter;
        }

        /// <summary>
        /// Current legal system filter; it is built like the legal form filter but reads
        /// CurrentLegalSystemId.
        /// </summary>
        public IntArrayINFilter CreateCurrentLegalSystemFilter(bool loadItems = true)
        {
            var filter = new LocalizableStringFilter(CoreStrings.Txt_CorpoCurrentLegalSystem,
                c_CurrentLegalSystemKey, IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.CurrentLegalSystemId, true)
            {
                GroupKey = c_InfoCorpoFilterGroup,
                GroupName = CoreStrings.CorporationInfoClassTypeName,
                AsAlias = CorpoMatterReportAttributes.CurrentLegalSystemValue
            };

            filter.Add(new EmptyFilterItem(int.MinValue, CoreStrings.EmptyFilterItemName));

            if (loadItems)
            {
                // Current and initial legal system share the "corpo_legal_system" list, so both
                // filters offer the same ids.
                var legalsystem = LocalizableStringManager.Instance.GetStringList("corpo_legal_system", Context);
                foreach (LocalizableString ls in legalsystem)
                {
                    filter.Add(new FilterItem(ls.Id, ls.Value, false));
                }
            }

            return filter;
        }

        /// <summary>
        /// Initial legal system filter on IntialLegalSystemId, with the same empty item and the
        /// same item list as the current legal system filter.
        /// </summary>
        public IntArrayINFilter CreateInitialLegalSystemFilter(bool loadItems = true)
        {
            var filter = new LocalizableStringFilter(CoreStrings.Txt_CorpoConstLegalSystem,
                c_InitialLegalSystemKey, IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.IntialLegalSystemId, true)
            {
                GroupKey = c_InfoCorpoFilterGroup,
                GroupName = CoreStrings.CorporationInfoClassTypeName,
                AsAlias = CorpoMatterReportAttributes.InitialLegalSystemValue
            };

            // The empty item is added before the loadItems check, so the filter always offers it,
            // even when nothing else is loaded.
            filter.Add(new EmptyFilterItem(int.MinValue, CoreStrings.EmptyFilterItemName));

            if (loadItems)
            {
                var legalsystem = LocalizableStringManager.Instance.GetStringList("corpo_legal_system", Context);
                foreach (LocalizableString ls in legalsystem)
                {
                    filter.Add(new FilterItem(ls.Id, ls.Value, false));
                }
            }

            return filter;
        }
    }
}
