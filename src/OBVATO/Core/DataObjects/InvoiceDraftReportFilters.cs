/*
 * Builds the filter set for the invoice draft report: matter type, matter responsible, client
 * responsible, pricing mode and draft status. Initialize adds every filter from GetAllFilters to
 * the collection before handing over to the base class, while CreateFilter rebuilds a single
 * filter from its key. The three matter-level filters share two gates: a read permission checked
 * through the PermissionManager singleton, and an empty MatterIds. When either gate fails, the
 * builder returns null. Pricing mode and status are built on every call. With loadItems false,
 * each filter comes back with its column mapping but no selectable items, so no database or string
 * lookups run.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using FenvaRia.Core.Classification;
using OBVATO.Core.CoreContext;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public class InvoiceDraftReportFilters : FilterCollection
    {
        /// <summary>
        /// These keys double as the switch labels in CreateFilter, so each one must stay unique
        /// within this class.
        /// </summary>
        public const string c_MatterResponsibleFilterKey = "erd";
        public const string c_ClientResponsibleFilterKey = "erc";
        /// <summary>
        /// The matter type, responsible, client responsible and pricing mode filters share this
        /// group key; the status filter has no group.
        /// </summary>
        public const string c_MatterFilterGroup = "matter";
        public const string c_MatterTypeKey = "matter_type";
        public const string c_MatterPriceModeKey = "price_mode";
        public const string c_DraftStatusFilterKey = "draft_status";
        public InvoiceDraftReportFilters(Context context) : base(context)
        {
        }

        /// <summary>
        /// The defaults are added before base.Initialize runs, so the base class sees the filled
        /// collection; an empty default set adds nothing.
        /// </summary>
        public override void Initialize(bool loadItems = true)
        {
            var defaultFitlers = GetDefaultFilters(loadItems);
            if (defaultFitlers != null && defaultFitlers.Any())
            {
                AddRange(defaultFitlers);
            }
            base.Initialize(loadItems);
        }

        /// <summary>
        /// Builds the filters in a fixed order and skips any builder that returns null. For
        /// example, with MatterIds = {42} the matter type, ERD and ERC builders return null, and
        /// the result holds only pricing mode and status.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            List<IFilter> filters = new List<IFilter>();
            var matterTypeFilter = GetMatterTypeFilter(loadItems);
            if (matterTypeFilter != null)
                filters.Add(matterTypeFilter);

            var ERDFilter = GetERDFilter(loadItems);
            if (ERDFilter != null)
                filters.Add(ERDFilter);

            var ERCFilter = GetERCFilter(loadItems);
            if (ERCFilter != null)
                filters.Add(ERCFilter);

            var priceModeFilter = CreateMatterPriceModeFilter(loadItems);
            if (priceModeFilter != null)
                filters.Add(priceModeFilter);

            var statusFilter = CreateStatusFilter(loadItems);
            if (statusFilter != null)
                filters.Add(statusFilter);

            return filters;
        }

        /// <summary>
        /// The defaults are the full set, so every available filter is present after Initialize.
        /// </summary>
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }

        /// <summary>
        /// Maps a stored key back to its builder. An unknown key, or a key whose builder is gated
        /// off, yields null.
        /// </summary>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                case c_MatterTypeKey:
                    return GetMatterTypeFilter(loadItems);
                case c_MatterResponsibleFilterKey:
                    return GetERDFilter(loadItems);
                case c_ClientResponsibleFilterKey:
                    return GetERCFilter(loadItems);
                case c_MatterPriceModeKey:
                    return CreateMatterPriceModeFilter(loadItems);
                case c_DraftStatusFilterKey:
                    return CreateStatusFilter(loadItems);
            }
            return null;
        }

        /// <summary>
        /// Returns null when the user lacks read access to the matter type property or when
        /// MatterIds holds any id.
        /// </summary>
        private IntArrayINFilter GetMatterTypeFilter(bool loadItems = true)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterTypeProperty, BTFeaturePermission.Actions.Read, Context))
            {
                if (MatterIds == null || MatterIds.Count() == 0)
                {
                    var matterTypeFilter = new IntArrayINFilter(CoreStrings.MatterTypes, c_MatterTypeKey, IndexedDataEntity.Matter, IndexedMatterAttributes.Type)
                    {
                        AsAlias = InvoiceDraftReportAttributes.MatterType,
                        GroupKey = c_MatterFilterGroup,
                        GroupName = CoreStrings.MatterFilterGroup
                    };
                    // Items are filled from the matter type classification system only when
                    // loading the ClassificationDef with that system id returns 0. Any other
                    // result returns the filter with no items, and the loaded ClassDef itself is
                    // not passed on.
                    if (loadItems)
                    {
                        ClassificationDef ClassDef = new ClassificationDef(this.Context);
                        if (ClassDef.Load(new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, ClassificationSystemIds.MatterTypes, Criterion.Operators.Equal)) == 0)
                        {
                            PopulateSystemClassDefFilter(matterTypeFilter, ClassificationSystemIds.MatterTypes, Context, false);
                        }
                    }
                    return matterTypeFilter;
                }
            }
            return null;
        }

        /// <summary>
        /// Filters on the matter's ResponsibleId column, with the actors linked to employees as its
        /// choices; it is gated like the matter type filter.
        /// </summary>
        public IntArrayINFilter GetERDFilter(bool loadItems = true)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterResponsibleProperty, BTFeaturePermission.Actions.Read, Context))
            {
                if (MatterIds == null || MatterIds.Count() == 0)
                {
                    var erdFilter = new IntArrayINFilter(CoreStrings.MatterResponsible, c_MatterResponsibleFilterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId)
                    {
                        AsAlias = InvoiceDraftReportAttributes.ERDActorId,
                        GroupKey = c_MatterFilterGroup,
                        GroupName = CoreStrings.MatterFilterGroup
                    };

                    if (loadItems)
                    {
                        EmployeeCollection employeesCollection = new EmployeeCollection(Context);
                        // The actor lookup runs only when the employee query returns 0 and finds
                        // at least one row, so the In criterion is never built from an empty id
                        // array.
                        if (employeesCollection.Query(new System.Enum[] { StandardAttributes.Id, EmployeeAttributes.ActorId }) == 0 && employeesCollection.Count > 0)
                        {
                            ActorCollection actors = new ActorCollection(Context);
                            // Sorting by FullName puts the items in ascending name order.
                            actors.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.FullName, SortOrder.Ascending);
                            if (actors.Query(new System.Enum[] { StandardAttributes.Id, MoralActorAttributes.Name, PhysicalActorAttributes.FirstName, PhysicalActorAttributes.LastName, ActorAttributes.Type }, new Criterion(BusinessEntity.Actor, StandardAttributes.Id, employeesCollection.Select(x => x.ActorId).ToArray(), Criterion.Operators.In)) == 0)
                            {
                                foreach (Actor actor in actors)
                                {
                                    // Each item maps the actor id to the actor's display name and
                                    // starts unselected.
                                    erdFilter.Add(new FilterItem(actor.Id, actor.DisplayName, false));
                                }
                            }
                        }
                    }

                    return erdFilter;
                }
            }

            return null;
        }

        /// <summary>
        /// Built the same way as GetERDFilter, but gated on the client responsible permission and
        /// bound to the matter's ERCActorId column; its item list is the same employee actor list.
        /// </summary>
        public IntArrayINFilter GetERCFilter(bool loadItems = true)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterClientResponsibleProperty, BTFeaturePermission.Actions.Read, Context))
            {
                if (MatterIds == null || MatterIds.Count() == 0)
                {
                    var ercFilter = new IntArrayINFilter(CoreStrings.ClientResponsible, c_ClientResponsibleFilterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId)
                    {
                        AsAlias = InvoiceDraftReportAttributes.ERCActorId,
                        GroupKey = c_MatterFilterGroup,
                        GroupName = CoreStrings.MatterFilterGroup
                    };
                    if (loadItems)
                    {
                        EmployeeCollection employeesCollection = new EmployeeCollection(Context);
                        if (employeesCollection.Query(new System.Enum[] { StandardAttributes.Id, EmployeeAttributes.ActorId }) == 0 && employeesCollection.Count > 0)
                        {
                            ActorCollection actors = new ActorCollection(Context);
                            actors.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.FullName, SortOrder.Ascending);
                            if (actors.Query(new System.Enum[] { StandardAttributes.Id, MoralActorAttributes.Name, PhysicalActorAttributes.FirstName, PhysicalActorAttributes.LastName, ActorAttributes.Type }, new Criterion(BusinessEntity.Actor, StandardAttributes.Id, employeesCollection.Select(x => x.ActorId).ToArray(), Criterion.Operators.In)) == 0)
                            {
                                foreach (Actor actor in actors)
                                {
                                    ercFilter.Add(new FilterItem(actor.Id, actor.DisplayName, false));
                                }
                            }
                        }
                    }
                    return ercFilter;
                }
            }
            return null;
        }

        /// <summary>
        /// This filter has no permission or MatterIds gate, so it is built on every call.
        /// </summary>
        public IntArrayINFilter CreateMatterPriceModeFilter(bool loadItems = true)
        {
            var priceModeFilter = new IntArrayINFilter(CoreStrings.Tarification, c_MatterPriceModeKey, IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode)
            {
                GroupKey = c_MatterFilterGroup,
                GroupName = CoreStrings.MatterFilterGroup,
                AsAlias = InvoiceDraftReportAttributes.PricingMode
            };
            if (loadItems)
            {
                var stringeList = Singleton<LocalizableStringManager>.Instance.GetStringList("matter_pricing_mode", Context);
                // The empty item is added first, regardless of the localized list, so it always
                // heads the choices; a null list leaves it as the only item.
                priceModeFilter.Add(new EmptyFilterItem((int)EmptyFilterType.AllExcludingUsersIds, CoreStrings.EmptyFilterItemName));
                if (stringeList != null)
                {
                    foreach (var stringPricing in stringeList)
                    {
                        // Each entry's SystemId becomes the item id and its localized Value
                        // becomes the label.
                        priceModeFilter.Add(new FilterItem(stringPricing.SystemId, stringPricing.Value, false));
                    }
                }
            }

            return priceModeFilter;
        }

        private IFilter CreateStatusFilter(bool loadItems = true)
        {
            // Bound to the invoice draft's own StatusId rather than to a matter column, marked
            // global and left out of the matter group; MatterIds does not affect it.
            var statusfilter = new IntArrayINFilter(CoreStrings.TxtStatus, c_DraftStatusFilterKey, LedgerEntity.InvoiceDraft, InvoiceDraftAttributes.StatusId, isGlobal: true)
            {
                AsAlias = InvoiceDraftReportAttributes.StatusId
            };
            if (loadItems)
            {
                PopulateSystemClassDefFilter(statusfilter, ClassificationSystemIds.InvoiceDraftStatus, Context, false);
            }
            return statusfilter;
        }



        /// <summary>
        /// When set to a non-empty array, the matter type, ERD and ERC builders return null, so
        /// those filters disappear from both GetAllFilters and CreateFilter.
        /// </summary>
        public int[] MatterIds { get; set; }
    }
}
