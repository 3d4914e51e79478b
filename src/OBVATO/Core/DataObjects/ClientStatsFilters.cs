/*
 * Builds the filter set for client-statistics reports and chooses which filters exist from
 * ReportType. Detailed gets the matter opened/closed date filters, the ERC and ERD actor filters,
 * and one classification filter per matter and per client classification definition. Client gets
 * ERC plus the client classifications, while ERC and ERD each get their single actor filter.
 * Initialize adds that set before calling the base class, and CreateFilter rebuilds one filter
 * from its key. Read permissions gate the date and classification filters, and loadItems decides
 * whether selectable items are queried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Classes;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.SQL.Postgre;

namespace OBVATO.Core.DataObjects
{
    public class ClientStatsFilters : FilterCollection
    {
        /// <summary>
        /// Keys of the two matter date filters; CreateFilter matches them to pick one filter out of
        /// CreateDateFilter's result.
        /// </summary>
        public const string c_MatterStartKey = "start_time_matter";
        public const string c_MatterEndKey = "end_time_matter";

        public const string c_ERDKey = "erd";
        public const string c_ERCKey = "erc";

        /// <summary>
        /// Classification filter keys are these prefixes followed by a definition id, e.g.
        /// matter_classdef with id 12 gives matter_classdef12.
        /// </summary>
        public const string c_ClassificationMatterFilterPrefix = "matter_classdef";
        public const string c_ClassificationClientFilterPrefix = "client_classdef";

        public const string c_InfoBureauKey = "infobureau";

        public const string c_MatterFilterGroup = "matter";
        public const string c_ClientFilterGroup = "client";

        public ClientStatsFilters(Context context) : base(context)
        {
        }

        public ClientStatsReportType ReportType { get; set; }
        public DateRange Dates { get; set; }

        /// <summary>
        /// Filters are added before base.Initialize runs, so the base class sees the full set for
        /// the current ReportType; ReportType must be set before this call.
        /// </summary>
        public override void Initialize(bool loadItems = true)
        {
            foreach (var item in GetAllFilters(loadItems))
            {
                this.Add(item);
            }
            base.Initialize(loadItems);
        }
     
        /// <summary>
        /// Appending the report type name gives each type its own key, e.g. the base key followed
        /// by Detailed or by ERC.
        /// </summary>
        protected override string GetFiltersKey()
        {
            return base.GetFiltersKey() + ReportType.ToString();
        }

        /// <summary>
        /// A ReportType outside the four handled cases yields an empty list. Date and
        /// classification builders return only what permissions allow, so a Detailed list can lack
        /// any of them.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var filters = new List<IFilter>();
            switch(this.ReportType)
            {
                case ClientStatsReportType.Detailed:
                    filters.AddRange(CreateDateFilter(loadItems));
                    filters.AddIfNotNull(CreateERCFilter(loadItems));
                    filters.AddIfNotNull(CreateERDFilter(loadItems));
                    filters.AddRange(CreateAllMatterClassificationFilter(loadItems));
                    filters.AddRange(CreateAllClientClassificationFilter(loadItems));
                    break;
                case ClientStatsReportType.Client:
                    filters.AddIfNotNull(CreateERCFilter(loadItems));
                    filters.AddRange(CreateAllClientClassificationFilter(loadItems));
                    break;
                case ClientStatsReportType.ERC:
                    filters.AddIfNotNull(CreateERCFilter(loadItems));
                    break;
                case ClientStatsReportType.ERD:
                    filters.AddIfNotNull(CreateERDFilter(loadItems));
                    break;
            }
            return filters;
        }

        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }

        /// <summary>
        /// Rebuilds a single filter from its key; the info bureau key is served only here, since
        /// GetAllFilters never adds that filter.
        /// </summary>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                // Both date keys rebuild both date filters and keep the one whose Key matches;
                // without read permission on that date, FirstOrDefault returns null.
                case c_MatterStartKey:
                case c_MatterEndKey:
                    var dateFilters = CreateDateFilter(loadItems);
                    return dateFilters.FirstOrDefault(x=>x.Key == key);
                case c_InfoBureauKey:
                    return CreateInfoBureauFilter(loadItems);
                case c_ERDKey:
                    return CreateERDFilter(loadItems);
                case c_ERCKey:
                    return CreateERCFilter(loadItems);
                default:
                    // Matter classification keys are caught inside default; other keys break out
                    // to the client prefix test below, and keys matching neither prefix go to the
                    // base class.
                    if (key.StartsWith(c_ClassificationMatterFilterPrefix))
                    {
                        return CreateMatterClassificationFilter(key, loadItems);
                    }
                    break;

            }
            if(key.StartsWith(c_ClassificationClientFilterPrefix))
            {
                return CreateClientClassificationFilter(key, loadItems);
            }
            return base.CreateFilter(key, loadItems);
        }

        /// <summary>
        /// Each date filter is added only when the user may read that matter property, so the
        /// result holds zero, one or two filters; loadItems plays no part here.
        /// </summary>
        private IEnumerable<IFilter> CreateDateFilter(bool loadItems = true)
        {
            var filters = new List<IFilter>();
            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterStartProperty, BTFeaturePermission.Actions.Read, Context))
            {
                filters.Add(new DateRangeFilter(CoreStrings.OpenedAtFilter, c_MatterStartKey, IndexedDataEntity.Matter, IndexedMatterAttributes.Start));
            }

            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterEndProperty, BTFeaturePermission.Actions.Read, Context))
            {
                filters.Add(new DateRangeFilter(CoreStrings.ClosedAtFilter, c_MatterEndKey, IndexedDataEntity.Matter, IndexedMatterAttributes.End));
            }
            return filters;
        }

        /// <summary>
        /// The -1 empty item is added before any loading and whether or not loadItems is set, so it
        /// heads the item list.
        /// </summary>
        private IFilter CreateERCFilter(bool loadItems = true)
        {
            var filter = new IntArrayINFilter(CoreStrings.MatterRoleClientResponsible, c_ERCKey, IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true)
            {
                AsAlias = ClientStatsDetailedAttributes.ERCId
            };
            filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
            if (loadItems)
            {
                // Distinct ERC actor ids found in the per-matter client statistics become the
                // selectable items; a null or empty id list leaves only the empty item.
                var cs = new ClientStatsPerMatter(this.Context);
                var ids = cs.GetIds(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, distinct:true);
                if(ids != null && ids.Count > 0)
                {
                    var l = new IndexedActorCollection(Context);
                    l.SortDescriptor.Add(IndexedDataEntity.Actor, IndexedActorAttributes.Name, SortOrder.Ascending);
                    // Only Id and Name are fetched, ordered by Name ascending, and items are added
                    // only when Query returns 0; e.g. ids 5 and 9 for actors named Beta and Alpha
                    // give items Alpha then Beta.
                    if (l.Query(new Enum[] { StandardAttributes.Id, IndexedActorAttributes.Name }, new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In)) == 0)
                    {
                        foreach (IndexedActor item in l)
                        {
                            filter.Add(new FilterItem(item.Id, item.Name));
                        }
                    }
                }
            }
            return filter;
        }

        /// <summary>
        /// Same construction as CreateERCFilter, but over ResponsibleId with the ERD label and
        /// alias.
        /// </summary>
        private IFilter CreateERDFilter(bool loadItems = true)
        {
            var filter = new IntArrayINFilter(CoreStrings.MatterRoleMatterResponsible, c_ERDKey, IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true)
            {
                AsAlias = ClientStatsDetailedAttributes.ERDId
            };
            filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
            if (loadItems)
            {
                var cs = new ClientStatsPerMatter(this.Context);
                var ids = cs.GetIds(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, distinct: true);
                if (ids != null && ids.Count > 0)
                {
                    var l = new IndexedActorCollection(Context);
                    l.SortDescriptor.Add(IndexedDataEntity.Actor, IndexedActorAttributes.Name, SortOrder.Ascending);
                    if (l.Query(new Enum[] { StandardAttributes.Id, IndexedActorAttributes.Name }, new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In)) == 0)
                    {
                        foreach (IndexedActor item in l)
                        {
                            filter.Add(new FilterItem(item.Id, item.Name));
                        }
                    }
                }
            }
            return filter;
        }

        private IEnumerable<IFilter> CreateAllMatterClassificationFilter(bool loadItems = true)
        {
            var types = new Type[] { typeof(Matter) };
            var filters = new List<ClassificationFilter>();
            var classIds = new HashSet<int>();
            foreach(var type in types)
            {
                var defs = ClassificationDefCollection.Get(type, Context);
                if (defs == null) continue;
                foreach (ClassificationDef item in defs)
                {
                    // LoadAllItems is set before Items is read. With loadItems true, definitions
                    // without items are skipped; with it false, Items is never read and every
                    // definition is kept.
                    item.LoadAllItems = true;
                    if (loadItems && item.Items.Count <= 0) continue;
                    // The HashSet stops a definition id from producing two filters, and
                    // AddIfNotNull drops the null returned when permission is denied.
                    if (classIds.Add(item.Id))
                    {
                        filters.AddIfNotNull(CreateMatterClassificationFilter(c_ClassificationMatterFilterPrefix + item.Id.ToString(), loadItems));
                    }
                }
            }
            return filters;
        }

        /// <summary>
        /// Returns null without the matter classification read permission. Otherwise the filter
        /// uses the matter classification item and definition id columns under the detailed report
        /// aliases, limited to class ids derived from Matter.
        /// </summary>
        private ClassificationFilter CreateMatterClassificationFilter(string key, bool loadItems = true)
        {
            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterClassificationsProperty, BTFeaturePermission.Actions.Read, Context))
            {
                return CreateClassifFilter(key, IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationItemIds, IndexedMatterAttributes.ClassificationDefIds, this.Context, loadItems, ClientStatsDetailedAttributes.MatterClassificationItemIds, ClientStatsDetailedAttributes.MatterClassificationDefIds, null, true, ClassIds.GetDerivedClassIds(ClassIds.Get(typeof(Matter)), true), c_MatterFilterGroup, c_ClassificationMatterFilterPrefix);
            }
            return null;
        }

        private IEnumerable<IFilter> CreateAllClientClassificationFilter(bool loadItems = true)
        {
            // Definitions of both actor types share one HashSet, so an id defined for both types
            // yields a single filter.
            var types = new Type[] { typeof(MoralActor), typeof(PhysicalActor) };
            var filters = new List<ClassificationFilter>();
            var classIds = new HashSet<int>();
            foreach (var type in types)
            {
                var defs = ClassificationDefCollection.Get(type, Context);
                if (defs == null) continue;
                foreach (ClassificationDef item in defs)
                {
                    item.LoadAllItems = true;
                    if (loadItems && item.Items.Count <= 0) continue;
                    if (classIds.Add(item.Id))
                    {
                        filters.AddIfNotNull(CreateClientClassificationFilter(c_ClassificationClientFilterPrefix + item.Id.ToString(), loadItems));
                    }
                }
            }
            return filters;
        }

        /// <summary>
        /// Gated by the same MatterClassificationsProperty read permission as the matter version;
        /// it targets actor classification columns, is limited to the MoralActor and PhysicalActor
        /// class ids and passes clientactor to CreateClassifFilter.
        /// </summary>
        private ClassificationFilter CreateClientClassificationFilter(string key, bool loadItems = true)
        {
            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterClassificationsProperty, BTFeaturePermission.Actions.Read, Context))
            {
                var classIds = new int[] { ClassIds.Get(typeof(MoralActor)), ClassIds.Get(typeof(PhysicalActor)) };
                return CreateClassifFilter(key, IndexedDataEntity.Actor, IndexedActorAttributes.ClassificationItemIds, IndexedActorAttributes.ClassificationDefIds, this.Context, loadItems,
                    ClientStatsDetailedAttributes.ClientClassificationItemIds, ClientStatsDetailedAttributes.ClientClassificationDefIds, "clientactor", true, classIds, c_ClientFilterGroup, c_ClassificationClientFilterPrefix);
            }
            return null;
        }

        /// <summary>
        /// Unlike the actor filters, this one has no empty item and passes false as its last
        /// constructor argument; with loadItems, every info bureau becomes an item shown by its
        /// Identifiant.
        /// </summary>
        private IFilter CreateInfoBureauFilter(bool loadItems = true)
        {
            var filter = new IntArrayINFilter(CoreStrings.BureauTitle, c_InfoBureauKey, IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, false)
            {
                AsAlias = ClientStatsDetailedAttributes.InfoBureauId
            };
            if (loadItems)
            {
                var c = new InfoBureauCollection(Context);
                c.Query(new Enum[] { StandardAttributes.Id, InfoBureauAttributes.Identifiant });
                foreach (InfoBureau item in c)
                {
                    filter.Add(new FilterItem(item.Id, item.Identifiant));
                }
            }
            return filter;
        }

        private IFilter CreateFeeFilter(bool loadItems = true)
        {
            var filter = new BooleanArrayINFilter("Revenus", "has_fees", IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires, false)
            {
                AsAlias = ClientStatsDetailedAttributes.Fee,
                AttributeLitteral = new Litteral("(sum(indexed_data.activity.honoraires) != 0)")
            };
            if (loadItems)
            {
                filter.Add(new FilterItem(0, CoreStrings.TxtYes));
                filter.Add(new FilterItem(1, CoreStrings.TxtNo));
            }
            return filter;
        }
    }
}
