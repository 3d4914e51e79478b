/*
 * Builds the filter set for the invoice trust withdrawal report: a transaction date range, info
 * bureau, matter type, matter responsible, client responsible and pricing mode. Initialize adds
 * every filter from GetAllFilters before calling the base class, and CreateFilter rebuilds one
 * filter from its stored key. Matter type, ERD and ERC are gated on a read permission and on
 * MatterIds being empty, and return null otherwise. The date, info bureau and pricing mode filters
 * are built on every call. Passing loadItems false skips every item lookup; the date filter has no
 * items to load either way.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using FenvaRia.Core.Classification;
using OBVATO.Core.CoreContext;
using OBVATO.Core.Dashboard.Widgets;
using OBVATO.Core.Filter;
using OBVATO.Core.Reports;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public class InvoiceTrustWithdrawalReportFilters : FilterCollection
    {
        /// <summary>
        /// These keys serve as switch labels in CreateFilter; the date key is also the key of the
        /// DateRangeFilter.
        /// </summary>
        public const string c_DateKey = "date";
        public const string c_MatterResponsibleFilterKey = "erd";
        public const string c_ClientResponsibleFilterKey = "erc";
        public const string c_MatterFilterGroup = "matter";
        public const string c_MatterTypeKey = "matter_type";
        public const string c_MatterPriceModeKey = "price_mode";
        public const string c_InfoBureauKey = "infobureau";
        public InvoiceTrustWithdrawalReportFilters(Context context) : base(context)
        {
        }

        /// <summary>
        /// The defaults go in before base.Initialize runs; an empty default set adds nothing.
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
        /// The order is fixed: date, info bureau, matter type, ERD, ERC, pricing mode, with nulls
        /// skipped. With MatterIds = {7, 9}, only date, info bureau and pricing mode remain.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            List<IFilter> filters = new List<IFilter>();
            var dateFilter = CreateDateFilter();
            if (dateFilter != null)
                filters.Add(dateFilter);

            var infoBureauFilter = CreateInfoBureauFilter(loadItems);
            if (infoBureauFilter != null)
                filters.Add(infoBureauFilter);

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

            return filters;
        }

        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }

        /// <summary>
        /// An unknown key falls through to null, as does a gated key whose builder returns null.
        /// This class has no status key.
        /// </summary>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                case c_DateKey:
                    return CreateDateFilter();
                case c_MatterTypeKey:
                    return GetMatterTypeFilter(loadItems);
                case c_MatterResponsibleFilterKey:
                    return GetERDFilter(loadItems);
                case c_ClientResponsibleFilterKey:
                    return GetERCFilter(loadItems);
                case c_MatterPriceModeKey:
                    return CreateMatterPriceModeFilter(loadItems);
                case c_InfoBureauKey:
                    return CreateInfoBureauFilter(loadItems);

            }
            return null;

        }

        /// <summary>
        /// Bound to the sub-ledger transaction Date column and aliased as the invoice date. Its
        /// label is the literal "Date" rather than a CoreStrings entry, and it takes no loadItems
        /// flag.
        /// </summary>
        private IFilter CreateDateFilter()
        {
            return new DateRangeFilter("Date", c_DateKey, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date)
            {
                AsAlias = InvoiceTrustWithdrawalReportAttributes.InvoiceDate
            };
        }

        /// <summary>
        /// Unlike the invoice draft version, the items are populated from the matter type
        /// classification system directly, with no preliminary ClassificationDef load.
        /// </summary>
        private IntArrayINFilter GetMatterTypeFilter(bool loadItems = true)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterTypeProperty, BTFeaturePermission.Actions.Read, Context))
            {
                if (MatterIds == null || MatterIds.Count() == 0)
                {
                    var matterTypeFilter = new IntArrayINFilter(CoreStrings.MatterTypes, c_MatterTypeKey, IndexedDataEntity.Matter, IndexedMatterAttributes.Type)
                    {
                        AsAlias = InvoiceTrustWithdrawalReportAttributes.MatterType,
                        GroupKey = c_MatterFilterGroup,
                        GroupName = CoreStrings.MatterFilterGroup
                    };
                    if (loadItems)
                    {
                        PopulateSystemClassDefFilter(matterTypeFilter, ClassificationSystemIds.MatterTypes, Context, false);
                    }
                    return matterTypeFilter;
                }
            }
            return null;
        }

        /// <summary>
        /// Filters on the matter's ResponsibleId, with employee actors as its choices. Returns null
        /// without read access to the matter responsible property or when MatterIds is non-empty.
        /// </summary>
        public IntArrayINFilter GetERDFilter(bool loadItems = true)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterResponsibleProperty, BTFeaturePermission.Actions.Read, Context))
            {
                if (MatterIds == null || MatterIds.Count() == 0)
                {
                    var erdFilter = new IntArrayINFilter(CoreStrings.MatterResponsible, c_MatterResponsibleFilterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId)
                    {
                        AsAlias = InvoiceTrustWithdrawalReportAttributes.ERDActorId,
                        GroupKey = c_MatterFilterGroup,
                        GroupName = CoreStrings.MatterFilterGroup
                    };

                    if (loadItems)
                    {
                        EmployeeCollection employeesCollection = new EmployeeCollection(Context);
                        // Actors are looked up only if the employee query returns 0 and yields
                        // rows, so the In criterion is never built from an empty id array.
                        if (employeesCollection.Query(new System.Enum[] { StandardAttributes.Id, EmployeeAttributes.ActorId }) == 0 && employeesCollection.Count > 0)
                        {
                            ActorCollection actors = new ActorCollection(Context);
                            // Items come out in ascending FullName order.
                            actors.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.FullName, SortOrder.Ascending);
                            if (actors.Query(new System.Enum[] { StandardAttributes.Id, MoralActorAttributes.Name, PhysicalActorAttributes.FirstName, PhysicalActorAttributes.LastName, ActorAttributes.Type }, new Criterion(BusinessEntity.Actor, StandardAttributes.Id, employeesCollection.Select(x => x.ActorId).ToArray(), Criterion.Operators.In)) == 0)
                            {
                                foreach (Actor actor in actors)
                                {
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
        /// Offers the same employee actor items as GetERDFilter, but its column is the client's
        /// ResponsibleActorId rather than a matter column, even though it still sits in the matter
        /// group.
        /// </summary>
        public IntArrayINFilter GetERCFilter(bool loadItems = true)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterClientResponsibleProperty, BTFeaturePermission.Actions.Read, Context))
            {
                if (MatterIds == null || MatterIds.Count() == 0)
                {
                    var ercFilter = new IntArrayINFilter(CoreStrings.ClientResponsible, c_ClientResponsibleFilterKey, IndexedDataEntity.Client, IndexedClientAttributes.ResponsibleActorId)
                    {
                        AsAlias = InvoiceTrustWithdrawalReportAttributes.ERCActorId,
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

        public IntArrayINFilter CreateMatterPriceModeFilter(bool loadItems = true)
        {
            var priceModeFilter = new IntArrayINFilter(CoreStrings.Tarification, c_MatterPriceModeKey, IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode)
            {
                GroupKey = c_MatterFilterGroup,
                GroupName = CoreStrings.MatterFilterGroup,
                AsAlias = InvoiceTrustWithdrawalReportAttributes.PricingMode
            };
            if (loadItems)
            {
                var stringeList = Singleton<LocalizableStringManager>.Instance.GetStringList("matter_pricing_mode", Context);
                // The empty item goes in first even when the localized list is null, in which case
                // it is the only choice.
                priceModeFilter.Add(new EmptyFilterItem((int)EmptyFilterType.AllExcludingUsersIds, CoreStrings.EmptyFilterItemName));
                if (stringeList != null)
                {
                    foreach (var stringPricing in stringeList)
                    {
                        // SystemId becomes the item id and the localized Value becomes its label.
                        priceModeFilter.Add(new FilterItem(stringPricing.SystemId, stringPricing.Value, false));
                    }
                }
            }

            return priceModeFilter;
        }

        /// <summary>
        /// Not grouped and not gated by permission or MatterIds, so it is built on every call.
        /// </summary>
        private IFilter CreateInfoBureauFilter(bool loadItems = true)
        {
            var infoBureauFilter = new IntArrayINFilter(CoreStrings.BureauTitle, c_InfoBureauKey, IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId)
            {
                AsAlias = InvoiceTrustWithdrawalReportAttributes.InfoBureauId
            };

            if (loadItems)
            {
                InfoBureauCollection infoBureauCollection = new InfoBureauCollection(Context);
                // Items are added for whatever the collection holds after this query, each bureau
                // id labelled with its Identifiant.
                infoBureauCollection.Query(new System.Enum[] { StandardAttributes.Id, InfoBureauAttributes.Identifiant});

                foreach (var infobureau in infoBureauCollection)
                {
                    infoBureauFilter.Add(new FilterItem(infobureau.Id, infobureau.Identifiant, false));
                }
            }

            return infoBureauFilter;
        }
        /// <summary>
        /// A non-empty array removes matter type, ERD and ERC from GetAllFilters and makes
        /// CreateFilter return null for their keys. The date, info bureau and pricing mode filters
        /// are unaffected.
        /// </summary>
        public int[] MatterIds { get; set; }
    }
}
