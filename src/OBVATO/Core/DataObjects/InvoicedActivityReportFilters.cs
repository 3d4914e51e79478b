/*
 * Builds the filters offered on the invoiced activity report and decides which ones exist from the
 * report view type and the invoice-only flag. Each private factory returns a configured filter, or
 * null when the current view does not support it. CreateFilter routes one key to its factory, and
 * GetAllFilters runs every factory and keeps the non-null results. ReportType and
 * IsInvoiceOnlyReport should be set before Initialize or any factory call, because they decide
 * both which filters are built and the key returned by GetFiltersKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.DataAccess;
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Views and their filters: Detailed gets every filter except matter classifications. Matters
    /// gets bureau, matter type, ERD, ERC, matter state, pricing and classifications.
    /// EmployeeMatter gets the same matter filters minus classifications, plus employee. Code gets
    /// activity code; EmployeeCode gets activity code and employee; Employee gets employee only. In
    /// Detailed with IsInvoiceOnlyReport true, invoiced-on, activity state, invoiceable and
    /// invoiced are dropped.
    /// </summary>
    public class InvoicedActivityReportFilters : FilterCollection
    {
        /// <summary>
        /// CreateFilter switches on these keys, and each factory passes the same key to its
        /// filter's constructor. Renaming one means CreateFilter no longer routes that key back to
        /// the factory that built it, so the values must stay distinct.
        /// </summary>
        public const string c_InfoBureauKey = "infobureau";
        public const string c_MatterTypeKey = "mattertype";
        public const string c_ERDKey = "erd";
        public const string c_ERCKey = "erc";
        public const string c_ActivityCodeKey = "activitycode";
        /// <summary>
        /// The value "state" routes to the activity state filter (CreateStatusFilter); matter state
        /// uses the separate key below.
        /// </summary>
        public const string c_StatusActivityKey = "state";
        public const string c_MatterStateKey = "matterstate";
        public const string c_MatterPriceKey = "matterprice";
        public const string c_IsOutlayKey = "isoutlay";
        public const string c_IsJudiciaryKey = "isjudiciary";
        public const string c_IsInvoiceableKey = "isinvoiceable";
        public const string c_IsInvoicedKey = "isinvoiced";
        public const string c_InvoicedOnKey = "invoiced_on";
        public const string c_InvoiceTypeKey = "invoicetype";
        public const string c_ActivityDefinitionTypeKey = "activitydefinitiontype";
        public const string c_ActivityTaxGroupKey = "activitytaxgroup";
        public const string c_EmployeeKey = "employee";

        /// <summary>
        /// Each filter sets GroupKey to one of these three values and GroupName to a localized
        /// label for the same group.
        /// </summary>
        public const string c_ActivityFilterGroup = "activity";
        public const string c_ActivityDefinitionFilterGroup = "activity_def";
        public const string c_MatterFilterGroup = "matter";

        /// <summary>
        /// Class ids of the four matter classes listed in the static constructor. They are built
        /// once, shared by every instance, and handed to the classification filter builders so
        /// classifications defined on any of those classes are offered.
        /// </summary>
        private static Int32[] m_ObjectClassIds;

        static InvoicedActivityReportFilters()
        {
            // The order of the ids follows the listed types; only the array contents are passed
            // on, and no position is read here.
            m_ObjectClassIds = new Int32[] { OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.Matter)),
                                                OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.CorporateBookMatter)),
                                                OBVATO.Classes.ClassIds.Get(typeof(DevMatter)),
                                                OBVATO.Classes.ClassIds.Get(typeof(FormMatter))};
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvoicedActivityReportFilters" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public InvoicedActivityReportFilters(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// Gets or sets the type of the report.
        /// </summary>
        /// <value>
        /// The type of the report.
        /// </value>
        public InvoicedActivityViewType ReportType { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is invoice only report.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is invoice only report; otherwise, <c>false</c>.
        /// </value>
        public bool IsInvoiceOnlyReport { get; set; }

        /// <summary>
        /// Initializes the specified load items.
        /// </summary>
        /// <param name="loadItems">if set to <c>true</c> [load items].</param>
        public override void Initialize(bool loadItems = true) //function to load filters
        {
            // Defaults are the full filter set from GetAllFilters, so what appears depends on
            // ReportType and IsInvoiceOnlyReport at the time of this call. A null or empty result
            // adds nothing.
            var defaultFilter = this.GetDefaultFilters(loadItems);
            if (defaultFilter != null && defaultFilter.Any())
            {
                // Defaults are added before base.Initialize runs, so the base initialization works
                // on a collection that already holds them.
                this.AddRange(defaultFilter);
            }

            base.Initialize(loadItems);
        }

        /// <summary>
        /// Gets the filters key.
        /// </summary>
        /// <returns></returns>
        protected override string GetFiltersKey()
        {
            // Enum and bool ToString give names, so ReportType Matters with IsInvoiceOnlyReport
            // false appends "MattersFalse" to the base key; every view and flag combination
            // therefore yields its own key.
            string customKey = (ReportType.ToString() + IsInvoiceOnlyReport.ToString());
            return base.GetFiltersKey() + customKey;
        }

        /// <summary>
        /// Creates the filter.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="loadItems">if set to <c>true</c> [load items].</param>
        /// <returns></returns>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            // A matched key returns whatever the factory gives, including null when the current
            // view does not support that filter; it does not fall back to base.CreateFilter in
            // that case.
            switch (key)
            {
                case c_InvoicedOnKey:
                    return CreateInvoicedOnFilter(loadItems);
                case c_InfoBureauKey:
                    return CreateInfoBureauFilter(loadItems);
                case c_MatterTypeKey:
                    return CreateMatterTypeFilter(loadItems);
                case c_ERDKey:
                    return CreateERDFilter(loadItems);
                case c_ERCKey:
                    return CreateERCFilter(loadItems);
                case c_ActivityCodeKey:
                    return CreateActivityCodeFilter(loadItems);
                case c_StatusActivityKey:
                    return CreateStatusFilter(loadItems);
                case c_MatterStateKey:
                    return CreateMatterStateFilter(loadItems);
                case c_MatterPriceKey:
                    return CreateMatterPricingFilter(loadItems);
                case c_IsOutlayKey:
                    return CreateOutlayFilter(loadItems);
                case c_IsJudiciaryKey:
                    return CreateJudiciaryFilter(loadItems);
                case c_IsInvoiceableKey:
                    return CreateInvoicableFilter(loadItems);
                case c_IsInvoicedKey:
                    return CreateInvoicedFilter(loadItems);
                case c_InvoiceTypeKey:
                    return CreateInvoiceTypeFilter(loadItems);
                case c_ActivityDefinitionTypeKey:
                    return CreateActivityDefinitionTypeFilter(loadItems);
                case c_ActivityTaxGroupKey:
                    return CreateActivityTaxGroupFilter(loadItems);
                case c_EmployeeKey:
                    return CreateEmployeeFilter(loadItems);
                default:
                    // Keys with the classification prefix go to the matter classification factory,
                    // which returns null unless the permission check passes and the view is
                    // Matters.
                    if (key.StartsWith(c_ClassificationFilterPrefix))
                        return CreateMatterClassificationFilter(key, loadItems);
                    break;
            }

            // Keys not handled above, and prefixed keys that reach here, are resolved by the base
            // collection.
            return base.CreateFilter(key, loadItems);
        }

        /// <summary>
        /// Gets all filters.
        /// </summary>
        /// <param name="loadItems">if set to <c>true</c> [load items].</param>
        /// <returns></returns>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            // Factories run in this fixed order, which becomes the order of the returned list;
            // classification filters come last.
            List<IFilter> filters = new List<IFilter>();
            // AddIfNotNull skips factories that returned null, so the list holds only filters
            // valid for the current view.
            filters.AddIfNotNull(CreateInvoicedOnFilter(loadItems));
            filters.AddIfNotNull(CreateInfoBureauFilter(loadItems));
            filters.AddIfNotNull(CreateMatterTypeFilter(loadItems));
            filters.AddIfNotNull(CreateERDFilter(loadItems));
            filters.AddIfNotNull(CreateERCFilter(loadItems));
            filters.AddIfNotNull(CreateActivityCodeFilter(loadItems));
            filters.AddIfNotNull(CreateStatusFilter(loadItems));
            filters.AddIfNotNull(CreateMatterStateFilter(loadItems));
            filters.AddIfNotNull(CreateMatterPricingFilter(loadItems));
            filters.AddIfNotNull(CreateOutlayFilter(loadItems));
            filters.AddIfNotNull(CreateJudiciaryFilter(loadItems));
            filters.AddIfNotNull(CreateInvoicableFilter(loadItems));
            filters.AddIfNotNull(CreateInvoicedFilter(loadItems));
            filters.AddIfNotNull(CreateInvoiceTypeFilter(loadItems));
            filters.AddIfNotNull(CreateActivityDefinitionTypeFilter(loadItems));
            filters.AddIfNotNull(CreateActivityTaxGroupFilter(loadItems));
            filters.AddIfNotNull(CreateEmployeeFilter(loadItems));
            // Returns an empty list, not null, when the classification conditions fail; the null
            // check below still guards the builder's result on the permitted path.
            var classifications = GetAllMatterClassificationsFilter(loadItems);
            if(classifications != null && classifications.Any())
                filters.AddRange(classifications);

            return filters;
        }

        /// <summary>
        /// Gets the default filters.
        /// </summary>
        /// <param name="loadItems">if set to <c>true</c> [load items].</param>
        /// <returns></returns>
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            // Defaults are every filter the current view allows, with no narrower default set.
            return GetAllFilters(loadItems);
        }

        /// <summary>
        /// Returns the info bureau filter only when the installation has more than one bureau and
        /// the view is Detailed, Matters or EmployeeMatter; otherwise returns null.
        /// </summary>
        private IFilter CreateInfoBureauFilter(bool loadItems = true)
        {
            if (BTInfoBureau.IsMultiBureau(this.Context))
            {
                if (ReportType == InvoicedActivityViewType.Detailed
                    || ReportType == InvoicedActivityViewType.Matters || ReportType == InvoicedActivityViewType.EmployeeMatter)
                {
                    // Filters on the indexed matter's bureau id; AsAlias names the matching column
                    // in the report's own output.
                    IntArrayINFilter infoBureauFilter = new IntArrayINFilter(CoreStrings.BureauTitle, c_InfoBureauKey, IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, false, null)
                    {
                        AsAlias = InvoicedActivityReportAttributes.InfoBureauId,
                        GroupKey = c_MatterFilterGroup,
                        GroupName = CoreStrings.MatterFilterGroup
                    };

                    if (loadItems)
                    {
                        // Loads only Id and Identifiant for each bureau; the identifier becomes
                        // the item label and the id its value.
                        InfoBureauCollection infoBureaus = new InfoBureauCollection(Context);
                        infoBureaus.Query(new Enum[] { StandardAttributes.Id, InfoBureauAttributes.Identifiant });

                        foreach (var infoBureau in infoBureaus)
                        {
                            infoBureauFilter.Add(new FilterItem(infoBureau.Id, infoBureau.Identifiant, false));
                        }
                    }

                    return infoBureauFilter;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the activity definition code filter for Detailed, EmployeeCode and Code views;
        /// other views get null.
        /// </summary>
        private IFilter CreateActivityCodeFilter(bool loadItems = true)
        {
            if (ReportType == InvoicedActivityViewType.Detailed
                || ReportType == InvoicedActivityViewType.EmployeeCode || ReportType == InvoicedActivityViewType.Code)
            {
                IntArrayINFilter activityCodeFilter = new IntArrayINFilter(CoreStrings.Definitions, c_ActivityCodeKey, IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, false, null) 
                {
                    AsAlias = InvoicedActivityReportAttributes.DefinitionId,
                    GroupKey = c_ActivityDefinitionFilterGroup,
                    GroupName = CoreStrings.ActivityDefinitionFilterGroup
                };
                activityCodeFilter.AsAlias = InvoicedActivityReportAttributes.DefinitionId;

                if (loadItems)
                {
                    ActivityDefinitionCollection activityDefinitions = new ActivityDefinitionCollection(Context);
                    // Only definitions whose AppearOnFilterList flag equals true are loaded, so
                    // definitions hidden from filter lists never become choices even if activities
                    // use them.
                    activityDefinitions.Query(new Enum[] { StandardAttributes.Id, ActivityDefinitionAttributes.Code, ActivityDefinitionAttributes.AppearOnFilterList, ActivityDefinitionAttributes.Color }
                                                        , new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.AppearOnFilterList, true, Criterion.Operators.Equal));

                    // Sorted by Code in memory after the query, so items appear alphabetically by
                    // code; each item also carries the definition's color.
                    foreach (var activityDefinition in activityDefinitions.OrderBy(x => x.Code))
                    {
                        activityCodeFilter.Add(new FilterItem(activityDefinition.Id, activityDefinition.Code, activityDefinition.Color, false));
                    }
                }

                return activityCodeFilter;
            }

            return null;
        }

        /// <summary>
        /// Fee versus outlay filter on the definition's IsOutlay flag, offered only in the Detailed
        /// view.
        /// </summary>
        private IFilter CreateOutlayFilter(bool loadItems)
        {
            if (ReportType == InvoicedActivityViewType.Detailed)
            {
                var isOutlayFilter = new BooleanArrayINFilter(CoreStrings.ActivityOutlayOrFee, c_IsOutlayKey, EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, false, null)
                {
                    AsAlias = InvoicedActivityReportAttributes.IsOutlay,
                    GroupKey = c_ActivityDefinitionFilterGroup,
                    GroupName = CoreStrings.ActivityDefinitionFilterGroup
                };

                if (loadItems)
                {
                    // Item 0 is labelled outlay and item 1 fee; these values are what
                    // BooleanArrayINFilter receives for the flag, so swapping them swaps the
                    // meaning of a selection.
                    isOutlayFilter.Add(new FilterItem(0, CoreStrings.ActivityOutlay, false));
                    isOutlayFilter.Add(new FilterItem(1, CoreStrings.ActivityFee, false));
                }

                return isOutlayFilter;
            }

            return null;
        }

        /// <summary>
        /// Judiciary versus extrajudiciary filter on the definition's IsLegalFees flag, Detailed
        /// view only.
        /// </summary>
        private IFilter CreateJudiciaryFilter(bool loadItems)
        {
            if (ReportType == InvoicedActivityViewType.Detailed)
            {
                var isJudiciaryFilter = new BooleanArrayINFilter(CoreStrings.ActivityJudiciaryOrExtrajudiciary, c_IsJudiciaryKey, EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsLegalFees, false, null)
                {
                    AsAlias = InvoicedActivityReportAttributes.IsLegalFees,
                    GroupKey = c_ActivityDefinitionFilterGroup,
                    GroupName = CoreStrings.ActivityDefinitionFilterGroup
                };

                if (loadItems)
                {
                    // Item 0 is labelled judiciary and item 1 extrajudiciary, in the same value
                    // scheme as the outlay filter.
                    isJudiciaryFilter.Add(new FilterItem(0, CoreStrings.ActivityJudiciary, false));
                    isJudiciaryFilter.Add(new FilterItem(1, CoreStrings.ActivityExtrajudiciary, false));
                }

                return isJudiciaryFilter;
            }

            return null;
        }

        /// <summary>
        /// Filter on the matter's ERC actor for Detailed, Matters and EmployeeMatter views; null
        /// otherwise.
        /// </summary>
        private IFilter CreateERCFilter(bool loadItems = true)
        {
            if ((ReportType == InvoicedActivityViewType.Detailed)
             || (ReportType == InvoicedActivityViewType.Matters || ReportType == InvoicedActivityViewType.EmployeeMatter))
            {
                var clerkFilter = new IntArrayINFilter(CoreStrings.MatterRoleClientResponsible, c_ERCKey, IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true, null) 
                {
                    AsAlias = InvoicedActivityReportAttributes.ERCActorId,
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup
                };
                // The empty item with value -1 is added even when loadItems is false, so the empty
                // choice is always present on this filter.
                clerkFilter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
                if (loadItems)
                {
                    // A report with the same view and invoice-only flag is built so the choices
                    // come from its data: GetIds returns the distinct ERC actor ids found in it,
                    // and actors absent from the report are not listed.
                    InvoicedActivityReport invoicedActivitiesReport = new InvoicedActivityReport(Context, ReportType, IsInvoiceOnlyReport);

                    var Ids = invoicedActivitiesReport.GetIds(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, null, null, true, null);

                    // With no ids there is no actor query, leaving only the empty item.
                    if (Ids != null && Ids.Count > 0)
                    {
                        IndexedActorCollection clerks = new IndexedActorCollection(Context, null);
                        clerks.SortDescriptor.Add(IndexedDataEntity.Actor, IndexedActorAttributes.Name, SortOrder.Ascending, SortNullOptions.Default);
                        // Actors are fetched by id with an IN criterion and sorted by name; items
                        // are added only when Query returns 0, otherwise the list keeps just the
                        // empty item.
                        if (clerks.Query(new Enum[] { StandardAttributes.Id, IndexedActorAttributes.Name },
                        new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, Ids.ToArray(), Criterion.Operators.In)) == 0)
                        {
                            foreach (var act in clerks.Cast<IndexedActor>())
                                clerkFilter.Add(new FilterItem(act.Id, act.Name, false));
                        }
                    }
                }
                return clerkFilter;
            }
            else
                return null;
        }

        /// <summary>
        /// Same pattern as the ERC filter, but keyed "erd" and filtering the matter's ResponsibleId
        /// while exposing it under the ERDActorId alias.
        /// </summary>
        private IFilter CreateERDFilter(bool loadItems = true)
        {
            if ((ReportType == InvoicedActivityViewType.Detailed)
             || (ReportType == InvoicedActivityViewType.Matters || ReportType == InvoicedActivityViewType.EmployeeMatter))
            {
                var responsibleFilter = new IntArrayINFilter(CoreStrings.MatterRoleMatterResponsible, c_ERDKey, IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true, null) 
                {
                    AsAlias = InvoicedActivityReportAttributes.ERDActorId,
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup
                };
                // Empty item -1 is present whether or not items are loaded.
                responsibleFilter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));

                if (loadItems)
                {
                    InvoicedActivityReport invoicedActivitiesReport = new InvoicedActivityReport(Context, ReportType, IsInvoiceOnlyReport);

                    // Ids come from the report's own responsible-actor values, so the list is
                    // limited to responsibles that actually occur in the report.
                    var Ids = invoicedActivitiesReport.GetIds(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, null, null, true, null);

                    if (Ids != null && Ids.Count > 0)
                    {
                        IndexedActorCollection responsibles = new IndexedActorCollection(Context, null);
                        responsibles.SortDescriptor.Add(IndexedDataEntity.Actor, IndexedActorAttributes.Name, SortOrder.Ascending, SortNullOptions.Default);
                        // Items are added in name order, and only when Query returns 0.
                        if (responsibles.Query(new Enum[] { StandardAttributes.Id, IndexedActorAttributes.Name },
                            new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, Ids.ToArray(), Criterion.Operators.In)) == 0)
                        {
                            foreach (var res in responsibles.Cast<IndexedActor>())
                                responsibleFilter.Add(new FilterItem(res.Id, res.Name, false));
                        }
                    }
                }

                return responsibleFilter;

            }
            else
                return null;
        }

        /// <summary>
        /// Matter type filter for Detailed, Matters and EmployeeMatter views.
        /// </summary>
        private IFilter CreateMatterTypeFilter(bool loadItems = true)
        {
            if (ReportType == InvoicedActivityViewType.Detailed
                  || ReportType == InvoicedActivityViewType.Matters || ReportType == InvoicedActivityViewType.EmployeeMatter)
            {
                var matterTypeFilter = new IntArrayINFilter(CoreStrings.MatterTypes, c_MatterTypeKey, IndexedDataEntity.Matter, IndexedMatterAttributes.Type, false, null) 
                {
                    AsAlias = InvoicedActivityReportAttributes.MatterType,
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup
                };

                if (loadItems)
                {
                    // Choices come from the matter type classification system through the shared
                    // PopulateSystemClassDefFilter helper.
                    PopulateSystemClassDefFilter(matterTypeFilter, ClassificationSystemIds.MatterTypes, Context, false);
                }

                return matterTypeFilter;
            }

            return null;
        }

        /// <summary>
        /// Invoiced yes/no filter, built only for the Detailed view when the report is not
        /// invoice-only.
        /// </summary>
        private IFilter CreateInvoicedFilter(bool loadItems)
        {
            if (ReportType == InvoicedActivityViewType.Detailed && !IsInvoiceOnlyReport)
            {
                // The attribute literal replaces the raw invoice id with the boolean "invoice_id
                // IS NOT NULL", so a selection tests whether an activity has any invoice rather
                // than which one.
                BooleanArrayINFilter invoiceFilter = new BooleanArrayINFilter(CoreStrings.ActivityInvoiced, c_IsInvoicedKey, IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, false, null) 
                {
                    AsAlias = InvoicedActivityReportAttributes.InvoiceId,
                    AttributeLitteral = new Litteral("(indexed_data.activity.invoice_id IS NOT NULL)"),
                    GroupKey = c_ActivityFilterGroup,
                    GroupName = CoreStrings.ActivityFilterGroup
                };

                if (loadItems)
                {
                    // Value 0 is labelled Yes and 1 No, the same value scheme as the invoiceable
                    // filter; the labels depend on it.
                    invoiceFilter.Add(new FilterItem(0, CoreStrings.TxtYes, false));
                    invoiceFilter.Add(new FilterItem(1, CoreStrings.TxtNo, false));
                }

                return invoiceFilter;
            }

            return null;
        }

        /// <summary>
        /// Date range on the sub-ledger transaction date, built only for Detailed when not
        /// invoice-only; a date range has no item list, so loadItems does not change the result.
        /// </summary>
        private IFilter CreateInvoicedOnFilter(bool loadItems)
        {
            if (ReportType == InvoicedActivityViewType.Detailed && !IsInvoiceOnlyReport)
            {
                return new DateRangeFilter(CoreStrings.ActivityInvoicedOn, c_InvoicedOnKey, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date) 
                {
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.ActivityFilterGroup
                };
            }

            return null;
        }

        /// <summary>
        /// Transaction type filter for the Detailed view.
        /// </summary>
        private IFilter CreateInvoiceTypeFilter(bool loadItems)
        {
            if (ReportType == InvoicedActivityViewType.Detailed)
            {
                // The literal coalesces a missing transaction type to 0. For example, an activity
                // with no sub-ledger transaction has a null type, which becomes 0 and matches the
                // item labelled as empty below.
                IntArrayINFilter invoiceTypeFilter = new IntArrayINFilter(CoreStrings.TxtTransactionTypeFilter, c_InvoiceTypeKey, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type, true, null)
                {
                    AsAlias = InvoicedActivityReportAttributes.InvoiceType,
                    AttributeLitteral = new Litteral("(coalesce(indexed_data.subledger_transaction.type,0))"),
                    GroupKey = c_ActivityFilterGroup,
                    GroupName = CoreStrings.ActivityFilterGroup
                };

                if (loadItems)
                {
                    // Item 0 is the empty choice that pairs with the coalesce above; the other
                    // three items use the enum values of Invoice, CancelWIP and FakeInvoice,
                    // labelled by their enum descriptions.
                    invoiceTypeFilter.Add(new FilterItem(0, CoreStrings.EmptyFilterItemName, false));
                    invoiceTypeFilter.Add(new FilterItem((int)SubLedgerTransactionType.Invoice, SubLedgerTransactionType.Invoice.GetEnumDescription(), false));
                    invoiceTypeFilter.Add(new FilterItem((int)SubLedgerTransactionType.CancelWIP, SubLedgerTransactionType.CancelWIP.GetEnumDescription(), false));
                    invoiceTypeFilter.Add(new FilterItem((int)SubLedgerTransactionType.FakeInvoice, SubLedgerTransactionType.FakeInvoice.GetEnumDescription(), false));
                }

                return invoiceTypeFilter;
            }

            return null;
        }

        /// <summary>
        /// Pricing mode filter for Detailed, Matters and EmployeeMatter views.
        /// </summary>
        private IFilter CreateMatterPricingFilter(bool loadItems = true)
        {
            if (ReportType == InvoicedActivityViewType.Detailed
                || ReportType == InvoicedActivityViewType.Matters || ReportType == InvoicedActivityViewType.EmployeeMatter)
            {
                var matterPriceFilter = new IntArrayINFilter(CoreStrings.Tarification, c_MatterPriceKey, IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, false, null) 
                {
                    AsAlias = InvoicedActivityReportAttributes.PricingMode,
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup,
                };
                // Empty item -1 is added before and regardless of loading.
                matterPriceFilter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));

                if (loadItems)
                {
                    // Choices come from the "matter_pricing_mode" localized string list, using
                    // each entry's SystemId as the value; a null list leaves only the empty item.
                    LocalizableStringList pricingMode = LocalizableStringManager.Instance.GetStringList("matter_pricing_mode", Context);
                    if (pricingMode != null)
                    {
                        foreach (var priceMode in pricingMode)
                        {
                            matterPriceFilter.Add(new FilterItem(priceMode.SystemId, priceMode.Value, false));
                        }
                    }
                }

                return matterPriceFilter;
            }

            return null;
        }

        /// <summary>
        /// Invoiceable filter on the definition's IsFacturable flag, Detailed view only and not for
        /// invoice-only reports.
        /// </summary>
        private IFilter CreateInvoicableFilter(bool loadItems)
        {
            if (ReportType == InvoicedActivityViewType.Detailed && !IsInvoiceOnlyReport)
            {
                BooleanArrayINFilter isInvoicableFilter = new BooleanArrayINFilter( CoreStrings.ActivityInvoicable, c_IsInvoiceableKey, EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable, false, null)
                {
                    AsAlias = InvoicedActivityReportAttributes.Billable,
                    GroupKey = c_ActivityDefinitionFilterGroup,
                    GroupName = CoreStrings.ActivityDefinitionFilterGroup
                };

                if (loadItems)
                {
                    // Value 0 is labelled Yes and 1 No, as in the invoiced filter.
                    isInvoicableFilter.Add(new FilterItem(0, CoreStrings.TxtYes, false));
                    isInvoicableFilter.Add(new FilterItem(1, CoreStrings.TxtNo, false));
                }

                return isInvoicableFilter;
            }

            return null;
        }

        /// <summary>
        /// Activity definition code type filter, Detailed view only, filled from the activity
        /// definition type classification system.
        /// </summary>
        private IFilter CreateActivityDefinitionTypeFilter(bool loadItems = true)
        {
            if (ReportType == InvoicedActivityViewType.Detailed)
            {
                var definitionTypeFilter = new IntArrayINFilter(CoreStrings.ActivityDefinitionCodeType, c_ActivityDefinitionTypeKey, EventEntity.ActivityDefinition, ActivityDefinitionAttributes.CodeType, true, null) 
                {
                    AsAlias = InvoicedActivityReportAttributes.DefinitionCodeType,
                    GroupKey = c_ActivityDefinitionFilterGroup,
                    GroupName = CoreStrings.ActivityDefinitionFilterGroup
                };

                if (loadItems)
                {
                    PopulateSystemClassDefFilter(definitionTypeFilter, ClassificationSystemIds.ActivityDefTypes, Context, false);
                }

                return definitionTypeFilter;
            }

            return null;
        }

        /// <summary>
        /// Employee filter for Detailed, Employee, EmployeeMatter and EmployeeCode views.
        /// </summary>
        private IFilter CreateEmployeeFilter(bool loadItems = true)
        {
            if (ReportType == InvoicedActivityViewType.Detailed
                || ReportType == InvoicedActivityViewType.Employee || ReportType == InvoicedActivityViewType.EmployeeMatter || ReportType == InvoicedActivityViewType.EmployeeCode)
            {
                // The data access object is used here only to build qualified column names for the
                // report's table aliases.
                DAInvoicedActivityBaseReport DAInvoicedActivity = new DAInvoicedActivityBaseReport(Context.Storage, false);

                // The employee id is the first non-null of three actor ids: the "tea" actor, then
                // the "faa" actor, then the ERD actor. An activity with only an ERD actor is
                // therefore attributed to that actor.
                Litteral l = new Litteral("coalesce(" + DAInvoicedActivity.Column("tea", IndexedDataEntity.Actor, StandardAttributes.Id) + "," + DAInvoicedActivity.Column("faa", IndexedDataEntity.Actor, StandardAttributes.Id) + ", " + DAInvoicedActivity.Column("erd_actor", IndexedDataEntity.Actor, StandardAttributes.Id) + ")");

                // The literal and its alias replace the Name attribute passed to the constructor,
                // so the filter compares actor ids rather than names.
                var IndexedActorEntity = new IntArrayINFilter(CoreStrings.EmployeeClassTypeName, c_EmployeeKey, IndexedDataEntity.Actor, IndexedActorAttributes.Name, true, null) 
                {
                    AttributeLitteral = l,
                    AttributeLitteralAlias = DAInvoicedActivity.Column(InvoicedActivityReportAttributes.EmployeeId),
                    AsAlias = InvoicedActivityReportAttributes.EmployeeId,
                    GroupKey = c_ActivityFilterGroup,
                    GroupName = CoreStrings.ActivityFilterGroup
                };
                // Empty item -1 is always present, whatever loadItems is.
                IndexedActorEntity.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
                if (loadItems)
                {
                    var invoicedActivitiesReport = new InvoicedActivityReport(Context, ReportType, IsInvoiceOnlyReport);

                    // Ids are taken with the same coalesce literal and alias, so the choice list
                    // matches exactly the values the filter will compare against.
                    var Ids = invoicedActivitiesReport.GetIds(l, DAInvoicedActivity.Column(InvoicedActivityReportAttributes.EmployeeId), (ICriteria)null, true);

                    if (Ids != null && Ids.Count > 0)
                    {
                        IndexedActorCollection employeeActors = new IndexedActorCollection(Context, null);
                        employeeActors.SortDescriptor.Add(IndexedDataEntity.Actor, IndexedActorAttributes.Name, SortOrder.Ascending, SortNullOptions.Default);
                        // Items are added in name order, and only when Query returns 0.
                        if(employeeActors.Query(new Enum[] { StandardAttributes.Id, IndexedActorAttributes.Name },
                        new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, Ids.ToArray(), Criterion.Operators.In)) == 0)
                        {
                            foreach (var emplActor in employeeActors.Cast<IndexedActor>())
                                IndexedActorEntity.Add(new FilterItem(emplActor.Id, emplActor.Name, false));
                        }
                    }
                }

                return IndexedActorEntity;
            }

            return null;
        }

        /// <summary>
        /// Tax group filter, Detailed view only; its label is the fixed text "Taxes" instead of a
        /// CoreStrings entry.
        /// </summary>
        private IFilter CreateActivityTaxGroupFilter(bool loadItems = true)
        {
            if (ReportType == InvoicedActivityViewType.Detailed)
            {
                var activityTaxGroup = new IntArrayINFilter("Taxes", c_ActivityTaxGroupKey, EventEntity.ActivityDefinition, ActivityDefinitionAttributes.TaxGroupTypeId, true, null) 
                { 
                    AsAlias = InvoicedActivityReportAttributes.DefinitionTaxGroup,
                    GroupKey = c_ActivityDefinitionFilterGroup,
                    GroupName = CoreStrings.ActivityDefinitionFilterGroup
                };

                if (loadItems)
                {
                    // Choices come from the tax group type classification system.
                    PopulateSystemClassDefFilter(activityTaxGroup, ClassificationSystemIds.TaxGroupTypes, Context, false);
                }

                return activityTaxGroup;
            }

            return null;
        }

        /// <summary>
        /// Activity state filter, built only for Detailed when not invoice-only.
        /// </summary>
        private IFilter CreateStatusFilter(bool loadItems = true)
        {
            if ((ReportType == InvoicedActivityViewType.Detailed) && !IsInvoiceOnlyReport)
            {
                IntArrayINFilter statusFilter = new IntArrayINFilter(CoreStrings.ActivityState, c_StatusActivityKey, IndexedDataEntity.Activity, IndexedActivityAttributes.State, true, null) 
                {
                    AsAlias = InvoicedActivityReportAttributes.State,
                    GroupKey = c_ActivityFilterGroup,
                    GroupName = CoreStrings.ActivityFilterGroup
                };

                if (loadItems)
                {
                    // Choices come from the activity status classification system.
                    PopulateSystemClassDefFilter(statusFilter, ClassificationSystemIds.ActivityStatus, Context, false);
                }
                return statusFilter;
            }
            else
                return null;
        }

        /// <summary>
        /// Matter state filter for Detailed, Matters and EmployeeMatter views, filled from the
        /// matter status classification system.
        /// </summary>
        private IFilter CreateMatterStateFilter(bool loadItems = true)
        {
            if (ReportType == InvoicedActivityViewType.Detailed
                || ReportType == InvoicedActivityViewType.Matters || ReportType == InvoicedActivityViewType.EmployeeMatter)
            {
                IntArrayINFilter mattterStatusFilter = new IntArrayINFilter(CoreStrings.MatterState, c_MatterStateKey, IndexedDataEntity.Matter, IndexedMatterAttributes.MatterState, false, null) 
                {
                    AsAlias = InvoicedActivityReportAttributes.MatterState,
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup
                };

                if (loadItems)
                {
                    PopulateSystemClassDefFilter(mattterStatusFilter, ClassificationSystemIds.MatterStatus, Context, false);
                }

                return mattterStatusFilter;
            }

            return null;
        }

        /// <summary>
        /// Builds one classification filter for the given prefixed key, only when the permission
        /// check with this fixed id grants View access and the view is Matters; otherwise returns
        /// null.
        /// </summary>
        private ClassificationFilter CreateMatterClassificationFilter(string key, bool loadItems = true)
        {
            if (PermissionManager.Instance.HasAccess(-743, AccessRight.View, Context)
                && (ReportType == InvoicedActivityViewType.Matters))
            {
                // Passes the shared matter class ids so the filter works over classifications on
                // any of the four matter classes, and maps the matter's classification item and
                // definition ids to their report aliases.
                return CreateClassifFilter(key, IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationItemIds, IndexedMatterAttributes.ClassificationDefIds, Context, loadItems, InvoicedActivityReportAttributes.MatterClassificationItemIds, InvoicedActivityReportAttributes.MatterClassificationDefIds, null, true, m_ObjectClassIds, c_ClassificationFilterPrefix, c_ClassificationFilterPrefix);
            }

            return null;
        }

        /// <summary>
        /// Gets all matter classifications filter.
        /// </summary>
        /// <param name="loadItems">if set to <c>true</c> [load items].</param>
        /// <returns></returns>
        public IEnumerable<ClassificationFilter> GetAllMatterClassificationsFilter(bool loadItems = false)
        {
            // Starts empty, so callers get an empty list rather than null when access or view
            // rules exclude classification filters.
            List<ClassificationFilter> filters = new List<ClassificationFilter>();
            // Uses the same permission and Matters-only conditions as
            // CreateMatterClassificationFilter, so the all-filters list and single-key creation
            // stay in step.
            if (PermissionManager.Instance.HasAccess(-743, AccessRight.View, Context)
                && (ReportType == InvoicedActivityViewType.Matters))
            {
                // Builds one classification filter for each classification applicable to the
                // shared matter class ids, with the same entity, attributes and aliases as the
                // single-key path.
                return BTFilter.CreateAllClassificationFilters(m_ObjectClassIds, IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationItemIds, IndexedMatterAttributes.ClassificationDefIds, Context, loadItems, InvoicedActivityReportAttributes.MatterClassificationItemIds, InvoicedActivityReportAttributes.MatterClassificationDefIds);
            }

            return filters;
        }
    }
}
