/*
 * Builds the filters offered for searching indexed matter records. Each factory method checks a
 * read permission on the matter property it targets and returns null when access is denied.
 * Otherwise it binds a filter to IndexedDataEntity.Matter and one indexed attribute, and when
 * asked it fills the selectable items from a query. Initialize seeds the collection with the
 * default set before the base class runs. CreateFilter rebuilds one filter from its key, and
 * GetAllFilters returns the default set plus reference-role filters, with AddIfNotNull dropping
 * every denied filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class IndexedMatterFilters : FilterCollection
    {
        /// <summary>
        /// Each key is passed to the filter it names and is also matched in CreateFilter, so a
        /// filter built here can be rebuilt later from its key alone.
        /// </summary>
        public const string c_StartEndTimeMatterKey = "start_end_time_matter";
        public const string c_StartTimeMatterKey = "start_time_matter";
        public const string c_EndTimeMatterKey = "end_time_matter";
        public const string c_MatterTypeKey = "types";
        public const string c_MatterStateKey = "state";
        public const string c_ResponsibleKey = "responsibles";
        public const string c_AssigneesKey = "assignees";
        public const string c_InfoBureauKey = "infobureau";
        public const string c_ChinaWallKey = "chinawall";

        /// <summary>
        /// Set on the date, type, status, responsible, assignee and bureau filters. The ChinaWall
        /// filter below sets no group.
        /// </summary>
        public const string c_MatterFilterGroup = "matter";

        /// <summary>
        /// Class ids of the four matter classes, filled once by the static constructor. Both
        /// CreateClassificationFilter and GetAllClassificationsFilter pass them as the object class
        /// ids, so classification filters span all four classes.
        /// </summary>
        private static int[] m_ObjectClassIds;

        public IndexedMatterFilters(Context context): base(context)
        {

        }

        /// <summary>
        /// Runs before any instance exists, so m_ObjectClassIds is already set when a
        /// classification filter is first built.
        /// </summary>
        static IndexedMatterFilters()
        {
            m_ObjectClassIds = new[]
            {
                ClassIds.Get(typeof(Matter)),
                ClassIds.Get(typeof(CorporateBookMatter)),
                ClassIds.Get(typeof(DevMatter)),
                ClassIds.Get(typeof(FormMatter))
            };
        }
        /// <summary>
        /// The defaults are added before base.Initialize runs, so they are already in the
        /// collection at that point. A null or empty default set adds nothing.
        /// </summary>
        public override void Initialize(bool loadItems = true)
        {
            var defaultFilters = GetDefaultFilters(loadItems);
            if (defaultFilters != null && defaultFilters.Any())
                AddRange(defaultFilters);
            base.Initialize(loadItems);
        }

        /// <summary>
        /// Exact keys are tried first, then the two prefixes, then the base class. A key equal to
        /// one of the constants therefore never reaches the prefix checks.
        /// </summary>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                case c_StartEndTimeMatterKey:
                    return CreateStartEndTimeMatterFilter();
                case c_StartTimeMatterKey:
                    return CreateStartTimeMatterFilter();
                case c_EndTimeMatterKey:
                    return CreateEndTimeMatterFilter();
                case c_MatterTypeKey:
                    return CreateMatterTypeFilter(loadItems);
                case c_MatterStateKey:
                    return CreateStatusFilter(loadItems);
                case c_ResponsibleKey:
                    return CreateResponsibleFilter(loadItems);
                case c_AssigneesKey:
                    return CreateAssigneeFilter(loadItems);
                case c_InfoBureauKey:
                    return CreateInfoBureauFilter(loadItems);
                case c_ChinaWallKey:
                    return CreateChinaWallFilter(loadItems);
            }
            // The whole key is passed on, not just the part after the prefix.
            if (key.StartsWith(c_ClassificationFilterPrefix))
                return CreateClassificationFilter(key, loadItems);
            // The same "refrole" literal is given to GetAllReferenceRolesFilter in GetAllFilters,
            // so a filter rebuilt from its key is built the same way as the listed one.
            if (key.StartsWith("refrole"))
                return CreateReferenceRoleFilter(key, "refrole","refrole");
            return base.CreateFilter(key, loadItems);
        }
        /// <summary>
        /// Returns the default set, in the same order, followed by the reference-role filters. The
        /// reference-role call does not take loadItems.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var res = new List<IFilter>();
            res.AddIfNotNull(CreateStartEndTimeMatterFilter());
            res.AddIfNotNull(CreateStartTimeMatterFilter());
            res.AddIfNotNull(CreateEndTimeMatterFilter());
            res.AddIfNotNull(CreateMatterTypeFilter(loadItems));
            res.AddIfNotNull(CreateStatusFilter(loadItems));
            res.AddIfNotNull(CreateResponsibleFilter(loadItems));
            res.AddIfNotNull(CreateAssigneeFilter(loadItems));
            res.AddIfNotNull(CreateInfoBureauFilter(loadItems));
            res.AddIfNotNull(CreateChinaWallFilter(loadItems));
            var classifsFilter = GetAllClassificationsFilter(loadItems);
            if (classifsFilter != null && classifsFilter.Any())
                res.AddRange(classifsFilter);

            // Nulls are passed for the last two arguments here, while CreateFilter passes
            // "refrole" for both.
            var referenceRoles = GetAllReferenceRolesFilter("refrole", null, null);
            if (referenceRoles != null && referenceRoles.Any())
                res.AddRange(referenceRoles);
            return res;
        }

        /// <summary>
        /// Matches GetAllFilters except that reference-role filters are left out. A user with no
        /// read rights gets an empty list, not null.
        /// </summary>
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            var res = new List<IFilter>();
            res.AddIfNotNull(CreateStartEndTimeMatterFilter());
            res.AddIfNotNull(CreateStartTimeMatterFilter());
            res.AddIfNotNull(CreateEndTimeMatterFilter());
            res.AddIfNotNull(CreateMatterTypeFilter(loadItems));
            res.AddIfNotNull(CreateStatusFilter(loadItems));
            res.AddIfNotNull(CreateResponsibleFilter(loadItems));
            res.AddIfNotNull(CreateAssigneeFilter(loadItems));
            res.AddIfNotNull(CreateInfoBureauFilter(loadItems));
            res.AddIfNotNull(CreateChinaWallFilter(loadItems));

            var classifsFilter = GetAllClassificationsFilter(loadItems);
            if (classifsFilter != null && classifsFilter.Any())
                res.AddRange(classifsFilter);
            return res;
        }

        /// <summary>
        /// Needs read access to both start and end. Example: a user with start access only gets the
        /// start filter from CreateStartTimeMatterFilter, while this method and the end filter
        /// return null.
        /// </summary>
        private IFilter CreateStartEndTimeMatterFilter()
        {
            if (Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.MatterStartProperty, (int)BTFeaturePermission.Actions.Read, Context)
                && Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.MatterEndProperty, (int)BTFeaturePermission.Actions.Read, Context))
                return new MultiDateRangeFilter(CoreStrings.MatterActiveDateRange, c_StartEndTimeMatterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.Start, IndexedMatterAttributes.End)
                           {
                               GroupKey = c_MatterFilterGroup,
                               GroupName = CoreStrings.MatterFilterGroup
                           };
            return null;
        }

        private IFilter CreateStartTimeMatterFilter()
        {
            if (Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.MatterStartProperty, (int)BTFeaturePermission.Actions.Read, Context))
                return new DateRangeFilter(CoreStrings.OpenedAtFilter, c_StartTimeMatterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.Start)
                           {
                               GroupKey = c_MatterFilterGroup,
                               GroupName = CoreStrings.MatterFilterGroup
                           };
            return null;
        }

        private IFilter CreateEndTimeMatterFilter()
        {
            if (Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.MatterEndProperty, (int)BTFeaturePermission.Actions.Read, Context))
                return new DateRangeFilter(CoreStrings.ClosedAtFilter, c_EndTimeMatterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.End)
                           {
                               GroupKey = c_MatterFilterGroup,
                               GroupName = CoreStrings.MatterFilterGroup
                           };
            return null;
        }


        /// <summary>
        /// With loadItems false the filter is still returned, keyed and grouped, but holds no
        /// items. CreateFilter and GetAllFilters forward their own loadItems here.
        /// </summary>
        public IntArrayINFilter CreateMatterTypeFilter(bool loadItems = true)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.MatterTypeProperty, (int)BTFeaturePermission.Actions.Read, Context))
            {
                var typeFilter = new IntArrayINFilter(CoreStrings.MatterTypes, c_MatterTypeKey, IndexedDataEntity.Matter, IndexedMatterAttributes.Type)
                                {
                                    GroupKey = c_MatterFilterGroup,
                                    GroupName = CoreStrings.MatterFilterGroup
                                };
                // Items come from the matter types classification system.
                if (loadItems)
                    PopulateSystemClassDefFilter(typeFilter, ClassificationSystemIds.MatterTypes, Context);
                return typeFilter;
            }
            return null;
        }

        /// <summary>
        /// Built like the type filter but on the MatterState attribute, with items from the matter
        /// status classification system.
        /// </summary>
        public IntArrayINFilter CreateStatusFilter(bool loadItems = true)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.MatterStateProperty, (int)BTFeaturePermission.Actions.Read, Context))
            {
                var filter = new IntArrayINFilter(CoreStrings.TxtStatus, c_MatterStateKey, IndexedDataEntity.Matter, IndexedMatterAttributes.MatterState)
                           {
                               GroupKey = c_MatterFilterGroup,
                               GroupName = CoreStrings.MatterFilterGroup
                           };
                   if (loadItems)
                      PopulateSystemClassDefFilter(filter, ClassificationSystemIds.MatterStatus, Context);
                return filter;
            }
            return null;
        }

        /// <summary>
        /// A null or empty customName falls back to the default label. The key stays
        /// c_ResponsibleKey either way.
        /// </summary>
        public IntArrayINFilter CreateResponsibleFilter(bool loadItems = true, string customName = null)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.MatterResponsibleProperty, (int)BTFeaturePermission.Actions.Read, Context))
            {
                var filter = new IntArrayINFilter(string.IsNullOrEmpty(customName) ? CoreStrings.Responsible : customName, c_ResponsibleKey, IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId)
                    {
                        GroupKey = c_MatterFilterGroup,
                        GroupName = CoreStrings.MatterFilterGroup
                    };
                if (loadItems)
                {
                    var employees = new EmployeeCollection(Context);
                    // First query: all employees, reading only their id and actor id. If it fails
                    // or finds none, the actor query is skipped and the filter keeps no items.
                    if (employees.Query(new Enum[] { StandardAttributes.Id, EmployeeAttributes.ActorId }) == Status.Success && employees.Count > 0)
                    {
                        var actors = new ActorCollection(Context);
                        actors.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.FullName, SortOrder.Ascending);
                        // Second query: the actors whose id is among the employees' actor ids,
                        // sorted by full name. Each item's value is therefore an actor id, not an
                        // employee id, and items appear in name order.
                        if (actors.Query(new Enum[] { StandardAttributes.Id, MoralActorAttributes.Name, PhysicalActorAttributes.FirstName, PhysicalActorAttributes.LastName, ActorAttributes.Type }, new Criterion(BusinessEntity.Actor, StandardAttributes.Id, employees.Select(x => x.ActorId).ToArray(), Criterion.Operators.In)) == Status.Success)
                            foreach (var actor in actors)
                                filter.Add(new FilterItem(actor.Id, actor.DisplayName));
                    }
                }
                return filter;
            }
            return null;
        }

        /// <summary>
        /// Any prefixed key builds a filter on the matter classification item and definition id
        /// attributes. Without classification read access it returns null whatever the key.
        /// </summary>
        public ClassificationFilter CreateClassificationFilter(string key, bool loadItems = true)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.MatterClassificationsProperty, (int)BTFeaturePermission.Actions.Read, Context))
                return CreateClassifFilter(key, IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationItemIds, IndexedMatterAttributes.ClassificationDefIds, Context, loadItems, objectClassIds: m_ObjectClassIds);

            return null;
        }

        /// <summary>
        /// Unlike the responsible filter, this one works over the AssigneeIds array attribute
        /// through an overlap filter rather than an IN filter on a single id.
        /// </summary>
        public IntArrayOVERLAPFilter CreateAssigneeFilter(bool loadItems = true)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.MatterAssigneeProperty, (int)BTFeaturePermission.Actions.Read, Context) 
                && Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.MatterAssigneeProperty, (int)BTFeaturePermission.Actions.Read, Context))
            {
                var filter = new IntArrayOVERLAPFilter(CoreStrings.MatterAssignee, c_AssigneesKey, IndexedDataEntity.Matter, IndexedMatterAttributes.AssigneeIds)
                    {
                        GroupKey = c_MatterFilterGroup,
                        GroupName = CoreStrings.MatterFilterGroup
                    };
                // Items are loaded exactly as for the responsible filter: employees to actor ids,
                // then actors sorted by full name. They are added only when both queries succeed
                // and at least one employee exists.
                if (loadItems)
                {
                    var employees = new EmployeeCollection(Context);
                    if (employees.Query(new Enum[] { StandardAttributes.Id, EmployeeAttributes.ActorId }) == Status.Success && employees.Count > 0)
                    {
                        var actors = new ActorCollection(Context);
                        actors.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.FullName, SortOrder.Ascending);
                        if (actors.Query(new Enum[] { StandardAttributes.Id, MoralActorAttributes.Name, PhysicalActorAttributes.FirstName, PhysicalActorAttributes.LastName, ActorAttributes.Type }, new Criterion(BusinessEntity.Actor, StandardAttributes.Id, employees.Select(x => x.ActorId).ToArray(), Criterion.Operators.In)) == Status.Success)
                            foreach (var actor in actors)
                                filter.Add(new FilterItem(actor.Id, actor.DisplayName));
                    }

                }
                return filter;
            }
            return null;
        }

        /// <summary>
        /// Offered only when the context has more than one bureau and the user can read the matter
        /// office property. Otherwise it returns null, and every list above omits it.
        /// </summary>
        public IntArrayINFilter CreateInfoBureauFilter(bool loadItems = true)
        {
            if (BTInfoBureau.IsMultiBureau(Context) && Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.MatterOfficeProperty, (int)BTFeaturePermission.Actions.Read, Context))
            {
                var filter = new IntArrayINFilter(CoreStrings.BureauTitle, c_InfoBureauKey, IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId)
                    {
                        GroupKey = c_MatterFilterGroup,
                        GroupName = CoreStrings.MatterFilterGroup
                    };
                if (loadItems)
                {
                    // Each item pairs the bureau id with its Identifiant. No sort descriptor is
                    // set, so items keep the collection's order.
                    var infoBureaux = new InfoBureauCollection(Context);
                    infoBureaux.Query(new Enum[] { StandardAttributes.Id, InfoBureauAttributes.Identifiant });
                    foreach (var infoBureau in infoBureaux)
                        filter.Add(new FilterItem(infoBureau.Id, infoBureau.Identifiant));
                }
                return filter;
            }
            return null;
        }

        /// <summary>
        /// A boolean filter on the IsRestricted attribute. It carries no group.
        /// </summary>
        public BooleanArrayINFilter CreateChinaWallFilter(bool loadItems = true)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.MatterChinaWallProperty, (int)BTFeaturePermission.Actions.Read, Context))
            {
                var filter = new BooleanArrayINFilter(CoreStrings.MatterChinaWall, c_ChinaWallKey, IndexedDataEntity.Matter, IndexedMatterAttributes.IsRestricted);
                // The two items are fixed and are added whatever loadItems is. Value 0 is labelled
                // Yes and value 1 is labelled No.
                filter.Add(new FilterItem(0, CoreStrings.TxtYes));
                filter.Add(new FilterItem(1, CoreStrings.TxtNo));
                return filter;
            }
            return null;
        }

        /// <summary>
        /// Returns an empty list, not null, when classification access is denied. The caller's null
        /// check then only guards what BTFilter returns.
        /// </summary>
        public IEnumerable<ClassificationFilter> GetAllClassificationsFilter(bool loadItems = false)
        {
            if (!Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.MatterClassificationsProperty, (int)BTFeaturePermission.Actions.Read, Context))
                return new List<ClassificationFilter>();

            // The matter class ids, attributes, context and loadItems are handed to BTFilter,
            // which builds every classification filter in one call.
            return BTFilter.CreateAllClassificationFilters(m_ObjectClassIds, IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationItemIds, IndexedMatterAttributes.ClassificationDefIds, Context, loadItems);
        }

    }
}
