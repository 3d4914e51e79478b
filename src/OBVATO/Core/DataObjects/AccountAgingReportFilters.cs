/*
 * Builds the filter set for an account aging report. Which filters exist depends on ReportType and
 * SupplierOnly, and some also depend on read permissions checked through PermissionManager against
 * the current Context. CreateFilter rebuilds a single filter from its key. GetDefaultFilters lists
 * the filters that Initialize adds before it hands over to the base collection. GetAllFilters
 * returns the same list plus the reference-role filters. Each private Create method returns null
 * when the current report configuration excludes its filter. That is why callers collect results
 * with AddIfNotNull. The lazily created IndexedMatterFilter shares this collection's Context and
 * builds the responsible filter for ERC and ERD reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;
using OBVATO.Classes;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AccountAgingReportFilters : FilterCollection
    {
        /// <summary>
        /// Keys are matched exactly in CreateFilter. The ERC and ERD keys are also reused as SQL
        /// table aliases by the classification filters of the ERC and ERD report types, so renaming
        /// them changes both uses.
        /// </summary>
        public const string c_ERCFilterKey = "erc";
        public const string c_ERDFilterKey = "erd";
        public const string c_MatterTypeFilterKey = "matter_types";
        public const string c_InfobureauFilterKey = "infobureau";
        public const string c_IntervalFilterKey = "intervals";
        public const string c_ProvBadDebtFilterKey = "bad_dept";
        public const string c_ResponsibleFilterKey = "responsibles";
        public const string c_MatterFilterGroup = "matter";

        /// <summary>
        /// Holds the class ids of the generic, physical and moral actor types. These ids are the
        /// class scope for every actor-based classification filter, which covers the Client, ERC,
        /// ERD, Payer and PayerMatter report types.
        /// </summary>
        private static readonly int[] c_ActorClassIds;
        /// <summary>
        /// Runs once per type, so the three ClassIds lookups happen a single time and are not
        /// repeated for each filter collection.
        /// </summary>
        static AccountAgingReportFilters()
        {
            c_ActorClassIds = new int[]
                {
                    ClassIds.Get(typeof(Actor)), 
                    ClassIds.Get(typeof(PhysicalActor)), 
                    ClassIds.Get(typeof(MoralActor))
                };
        }

        /// <summary>
        /// Stays null until IndexedMatterFilter is first read, so report types that never build a
        /// responsible filter do not create one.
        /// </summary>
        private IndexedMatterFilters m_IndexedMatterFilter = null;
        public bool SupplierOnly { get; set; }
        public AccountAgingReportType ReportType { get; set; }
        public DateTime? LimitDate { get; set; }
        /// <summary>
        /// Lazily creates the helper on first access and keeps it for the lifetime of this
        /// collection. It is built from the Context that was current at that moment.
        /// </summary>
        public IndexedMatterFilters IndexedMatterFilter
        {
            get
            {
                if (m_IndexedMatterFilter == null)
                { m_IndexedMatterFilter = new IndexedMatterFilters(Context); }

                return m_IndexedMatterFilter;
            }
        }
        protected override string GetFiltersKey()
        {
            // The key combines type name, report type and supplier flag, so each report
            // configuration is kept apart. For example, a Client report with SupplierOnly true
            // gives the full type name followed by "_Client_True". A Client report with
            // SupplierOnly false gives a different key.
            return GetType().FullName + "_" + ReportType.ToString() + "_" + SupplierOnly.ToString();
        }
        public AccountAgingReportFilters(Context context)
            : base(context)
        {
        }

        public override void Initialize(bool loadItems = true)
        {
            // ReportType and SupplierOnly must be set before Initialize is called, because the
            // default filters are chosen from them at this point.
            IEnumerable<IFilter> l_DefaultFilters = GetDefaultFilters(loadItems);
            if (l_DefaultFilters != null && l_DefaultFilters.Any())
            {
                // The defaults are added before base.Initialize runs, so the base initialization
                // already sees them in the collection. When the default list is null or empty,
                // nothing is added and only the base initialization happens.
                AddRange(l_DefaultFilters);
            }
            base.Initialize(loadItems);
        }

        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            // Each key maps to the same builder that GetDefaultFilters and GetAllFilters use, so a
            // filter rebuilt from its key has the same title, alias and rules. A builder can still
            // return null when the current report type or permissions exclude that filter.
            switch (key)
            {
                case c_IntervalFilterKey:
                    return CreateIntervalFilter();

                case c_ProvBadDebtFilterKey:
                    return CreateProvBadDebtFilter();

                case c_MatterTypeFilterKey:
                    return CreateMatterTypeFilter(loadItems);

                case c_InfobureauFilterKey:
                    return CreateInfoBureauFilter(loadItems);

                case c_ERCFilterKey:
                    return CreateERCFilter(loadItems);

                case c_ERDFilterKey:
                    return CreateERDFilter(loadItems);

                case c_ResponsibleFilterKey:
                    return CreateResponsibleFilter(loadItems);

                default:
                    // The classification prefix is tested before the "refrole" prefix. A key that
                    // matched both would therefore become a classification filter. A null key
                    // reaches this branch through the switch's default case, and StartsWith then
                    // throws.
                    if (key.StartsWith(c_ClassificationFilterPrefix))
                    {
                        return CreateClassificationFilter(key, loadItems);
                    }
                    else if (key.StartsWith("refrole"))
                    {
                        // The "refrole" text is passed as both of the first two string arguments.
                        // Both null arguments match the ones GetAllFilters passes when it lists
                        // reference-role filters, so a rebuilt filter lines up with the listed
                        // one.
                        return CreateReferenceRoleFilter(key, "refrole", "refrole", null, null);
                    }
                    else
                    {
                        return base.CreateFilter(key, loadItems);
                    }
            }
        }
        /// <summary>
        /// Builds the same filters as GetDefaultFilters, in the same order, and then appends the
        /// reference-role filters. Reference-role filters can therefore be listed and created by
        /// key, but Initialize never adds them.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            List<IFilter> l_Filters = new List<IFilter>();
            l_Filters.AddIfNotNull(CreateIntervalFilter());
            l_Filters.AddIfNotNull(CreateProvBadDebtFilter());
            l_Filters.AddIfNotNull(CreateMatterTypeFilter(loadItems));
            l_Filters.AddIfNotNull(CreateInfoBureauFilter(loadItems));
            l_Filters.AddIfNotNull(CreateERCFilter(loadItems));
            l_Filters.AddIfNotNull(CreateERDFilter(loadItems));
            l_Filters.AddIfNotNull(CreateResponsibleFilter(loadItems));

            // This can return null, for example for a Matter report without the classification
            // permission. That is why the result is checked before AddRange.
            IEnumerable<ClassificationFilter> l_ClassificationFilters = GetAllClassificationsFilter(loadItems);
            if (l_ClassificationFilters != null && l_ClassificationFilters.Any())
            {
                l_Filters.AddRange(l_ClassificationFilters);
            }
            IEnumerable<IFilter> l_RoleFilters = GetAllReferenceRolesFilter("refrole", null, null);
            if (l_RoleFilters != null && l_RoleFilters.Any())
            {
                l_Filters.AddRange(l_RoleFilters);
            }
            return l_Filters;
        }

        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            // The order here decides the order in which Initialize adds the filters: interval,
            // provision, matter type, info bureau, ERC, ERD, responsible, then classifications.
            // Each builder checks the report type itself, so only some of these are present for a
            // given configuration.
            List<IFilter> l_Filters = new List<IFilter>();
            l_Filters.AddIfNotNull(CreateIntervalFilter());
            l_Filters.AddIfNotNull(CreateProvBadDebtFilter());
            l_Filters.AddIfNotNull(CreateMatterTypeFilter(loadItems));
            l_Filters.AddIfNotNull(CreateInfoBureauFilter(loadItems));            
            l_Filters.AddIfNotNull(CreateERCFilter(loadItems));
            l_Filters.AddIfNotNull(CreateERDFilter(loadItems));
            l_Filters.AddIfNotNull(CreateResponsibleFilter(loadItems));

            IEnumerable<ClassificationFilter> l_ClassificationFilters = GetAllClassificationsFilter(loadItems);
            if (l_ClassificationFilters != null && l_ClassificationFilters.Any())
            {
                l_Filters.AddRange(l_ClassificationFilters);
            }
            return l_Filters;
        }

        private IFilter CreateERCFilter(bool loadItems)
        {
            // The ERC filter exists for Matter reports, and for Client reports only when
            // SupplierOnly is false. Other report types, and Client reports with SupplierOnly
            // true, get null. Client reports with SupplierOnly true do not reach the SupplierOnly
            // ternary below, so only a Matter report can get the supplier-responsible title.
            if (((ReportType == AccountAgingReportType.Client) && (SupplierOnly == false)) || (ReportType == AccountAgingReportType.Matter))
            {
                bool l_CanFilter = PermissionManager.Instance.HasAccess(FeatureIds.MatterClientResponsibleProperty,
                    BTFeaturePermission.Actions.Read, this.Context);

                if (l_CanFilter)
                {
                    // The entity and attribute tell the filter which indexed matter column holds
                    // the responsible actor id. AsAlias maps the selection onto the report's own
                    // ERC id column.
                    IntArrayINFilter l_Filter = new IntArrayINFilter(SupplierOnly ? CoreStrings.MatterRoleSupplierResponsible : CoreStrings.MatterRoleClientResponsible, c_ERCFilterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true);
                    // The empty item with id -1 is added before any loaded items, so it is always
                    // listed first. It is present even when loadItems is false.
                    l_Filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
                    l_Filter.AsAlias = AccountAgingReportAttributes.ERCId;
                    if (loadItems)
                    {

                        EmployeeCollection l_Employees = new EmployeeCollection(this.Context);
                        // Actors are looked up only when the employee query returns 0 and at least
                        // one employee came back. An empty employee list therefore never turns
                        // into an IN criterion with no values.
                        if (l_Employees.Query(new Enum[] { StandardAttributes.Id, EmployeeAttributes.ActorId }, null) == 0 && l_Employees.Count > 0)
                        {
                            ActorCollection l_Relations = new ActorCollection(this.Context);
                            l_Relations.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.FullName, SortOrder.Ascending);
                            // Fetches only the actors whose ids appear among the employees'
                            // ActorId values. The results are sorted by full name, so the filter
                            // items follow that order. The name and type attributes are loaded so
                            // that DisplayName can be built for both moral and physical actors.
                            if (l_Relations.Query(new Enum[] { StandardAttributes.Id, MoralActorAttributes.Name, PhysicalActorAttributes.FirstName, 
                                PhysicalActorAttributes.LastName, ActorAttributes.Type },
                                new Criterion(BusinessEntity.Actor, StandardAttributes.Id, 
                                    l_Employees.Select(x=>x.ActorId).ToArray(), Criterion.Operators.In, null)) == 0)
                            {
                                foreach (Actor item in l_Relations)
                                {
                                    // Each item's value is the actor id, not the employee id. This
                                    // matches the actor id column that the filter targets.
                                    l_Filter.Add(new FilterItem(item.Id, item.DisplayName));
                                }
                            }
                        }
                    }
                    return l_Filter;
                }
            }
            return null;
        }
        private IFilter CreateERDFilter(bool loadItems)
        {
            // The ERD filter exists only for Matter and PayerMatter reports. It is gated on the
            // matter-responsible read permission, while the ERC filter uses the client-responsible
            // one.
            if ((ReportType == AccountAgingReportType.Matter) || (ReportType == AccountAgingReportType.PayerMatter))
            {
                bool l_CanFilter = PermissionManager.Instance.HasAccess(FeatureIds.MatterResponsibleProperty,
                    BTFeaturePermission.Actions.Read, this.Context);

                if (l_CanFilter)
                {
                    // Item loading below repeats the ERC steps: the same employee and actor
                    // queries, the same sort, and the same -1 empty item listed first. The
                    // difference is that this filter targets the matter's ResponsibleId and
                    // aliases to ERDId.
                    IntArrayINFilter l_Filter = new IntArrayINFilter(CoreStrings.MatterRoleMatterResponsible, c_ERDFilterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true);
                    l_Filter.AsAlias = AccountAgingReportAttributes.ERDId;
                    l_Filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
                    if (loadItems)
                    {
                        EmployeeCollection l_Employees = new EmployeeCollection(this.Context);
                        if (l_Employees.Query(new Enum[] { StandardAttributes.Id, EmployeeAttributes.ActorId }, null) == 0 && l_Employees.Count > 0)
                        {
                            ActorCollection l_Relations = new ActorCollection(this.Context);
                            l_Relations.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.FullName, SortOrder.Ascending);
                            if (l_Relations.Query(new Enum[] { StandardAttributes.Id, MoralActorAttributes.Name, PhysicalActorAttributes.FirstName, PhysicalActorAttributes.LastName, ActorAttributes.Type },
                                new Criterion(BusinessEntity.Actor, StandardAttributes.Id,
                                    l_Employees.Select(x => x.ActorId).ToArray(), Criterion.Operators.In, null)) == 0)
                            {
                                foreach (Actor item in l_Relations)
                                {
                                    l_Filter.Add(new FilterItem(item.Id, item.DisplayName));
                                }
                            }
                        }
                    }
                    return l_Filter;
                }
            }
            return null;
        }
        private IFilter CreateResponsibleFilter(bool loadItems)
        {
            // This builder is used only when the report is itself grouped by a responsible,
            // meaning ERC or ERD reports. For Matter reports, the ERC and ERD filters above cover
            // this role.
            if ((ReportType == AccountAgingReportType.ERC) || (ReportType == AccountAgingReportType.ERD))
            {
                bool l_CanFilter = PermissionManager.Instance.HasAccess(FeatureIds.MatterResponsibleProperty,
                    BTFeaturePermission.Actions.Read, this.Context);

                if (l_CanFilter)
                {
                    // The title is chosen in two steps. An ERD report always gets the
                    // matter-responsible title. An ERC report gets the supplier-responsible title
                    // when SupplierOnly is true and the client-responsible title otherwise.
                    string l_MatterRoleName = SupplierOnly ? CoreStrings.MatterRoleSupplierResponsible : CoreStrings.MatterRoleClientResponsible;
                    IntArrayINFilter l_Filter =
                        IndexedMatterFilter.CreateResponsibleFilter(loadItems, ReportType == AccountAgingReportType.ERD ? CoreStrings.MatterRoleMatterResponsible : l_MatterRoleName);
                    // The helper may return null. In that case the null is returned unchanged and
                    // the collection simply omits the filter.
                    if (l_Filter != null)
                    {
                        // Setting the alias by report type makes the selection apply to ERDId or
                        // ERCId, whichever column the report groups by.
                        if (ReportType == AccountAgingReportType.ERD)
                        {
                            l_Filter.AsAlias = AccountAgingReportAttributes.ERDId;
                        }
                        else if (ReportType == AccountAgingReportType.ERC)
                        {
                            l_Filter.AsAlias = AccountAgingReportAttributes.ERCId;
                        }
                    }
                    return l_Filter;
                }
            }
            return null;
        }
        private IFilter CreateMatterTypeFilter(bool loadItems)
        {
            // Matter types are offered only when the report rows carry a matter, meaning Matter
            // and PayerMatter reports. Unlike the responsible filters, no permission check is
            // made.
            if ((ReportType == AccountAgingReportType.Matter) || (ReportType == AccountAgingReportType.PayerMatter))
            {
                IntArrayINFilter l_Filter = new IntArrayINFilter(CoreStrings.MatterTypes, c_MatterTypeFilterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.Type, false);
                l_Filter.AsAlias = AccountAgingReportAttributes.MatterType;
                if (loadItems)
                {
                    // The final false is passed to PopulateSystemClassDefFilter together with the
                    // matter-types classification system id. That system supplies the values
                    // offered in this filter.
                    PopulateSystemClassDefFilter(l_Filter, ClassificationSystemIds.MatterTypes, Context, false);
                }
                return l_Filter;
            }
            return null;
        }
        private IFilter CreateInfoBureauFilter(bool loadItems)
        {
            // Matter and PayerMatter reports filter on the matter's bureau. ERC and ERD reports
            // filter on the responsible employee's bureau, through the table alias "erce" or
            // "erde". Client, Payer and any other report type get no bureau filter and receive
            // null.
            switch (ReportType)
            {
                case AccountAgingReportType.Matter:
                    return CreateInfoBureauFilter(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, null, loadItems);
                case AccountAgingReportType.ERC:
                    return CreateInfoBureauFilter(BusinessEntity.Employee, EmployeeAttributes.InfoBureauId, "erce", loadItems);
                case AccountAgingReportType.ERD:
                    return CreateInfoBureauFilter(BusinessEntity.Employee, EmployeeAttributes.InfoBureauId, "erde", loadItems);
                case AccountAgingReportType.PayerMatter:
                    return CreateInfoBureauFilter(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, null, loadItems);
                default:
                    return null;
            }
        }
        /// <summary>
        /// All bureau filters share one key, one alias and the matter group. The report therefore
        /// sees one info-bureau column, whichever entity the filter reads from.
        /// </summary>
        private IFilter CreateInfoBureauFilter(Enum entity, Enum attribute, string tableAlias, bool loadItems)
        {
            IntArrayINFilter l_Filter = new IntArrayINFilter(CoreStrings.BureauTitle, c_InfobureauFilterKey, entity, attribute);
            l_Filter.AsAlias = AccountAgingReportAttributes.InfoBureauId;
            l_Filter.GroupKey = c_MatterFilterGroup;
            l_Filter.GroupName = CoreStrings.MatterFilterGroup;
            // The table alias stays null for matter-based filters. It is set only when the bureau
            // is read from a joined employee row.
            l_Filter.TableAlias = tableAlias;
            if (loadItems)
            {
                InfoBureauCollection l_InfoBureaus = new InfoBureauCollection(this.Context);
                // Every bureau the collection holds after the query becomes an item, with its
                // Identifiant as the display text. No empty item is added here, unlike the
                // responsible filters.
                l_InfoBureaus.Query(new Enum[] { StandardAttributes.Id, InfoBureauAttributes.Identifiant });
                foreach (InfoBureau item in l_InfoBureaus)
                {
                    l_Filter.Add(new FilterItem(item.Id, item.Identifiant));
                }
            }
            return l_Filter;
        }
        private IFilter CreateIntervalFilter()
        {
            // This is the only builder with no condition, so every report type gets an interval
            // filter. It ignores loadItems.
            return new AccountAgingIntervalFilter(CoreStrings.IntervalsFilterTitle, c_IntervalFilterKey, Context);
        }
        private IFilter CreateProvBadDebtFilter()
        {
            // Provisions are offered only for non-supplier reports that are not payer-based. For
            // example, a Client report with SupplierOnly false gets the filter. The same report
            // with SupplierOnly true gets null, and so does any Payer or PayerMatter report,
            // whatever the supplier flag.
            if (!(SupplierOnly || ReportType == AccountAgingReportType.Payer || ReportType == AccountAgingReportType.PayerMatter))
            {
                return new AccountAgingProvisionFilter(CoreStrings.TxtProvision, c_ProvBadDebtFilterKey, Context);
            }
            return null;
        }
        /// <summary>
        /// Rebuilds a single classification filter from its key. It uses the same entity, alias and
        /// table-alias choices that GetAllClassificationsFilter makes for the current report type,
        /// so a filter from the full list can be recreated.
        /// </summary>
        public ClassificationFilter CreateClassificationFilter(string key, bool loadItems = true)
        {
            switch (ReportType)
            {
                // Matter classifications are checked against the class ids of Matter and its
                // derived types. The filter requires read access to matter classifications;
                // without it the result is null.
                case AccountAgingReportType.Matter:
                    bool l_CanFilter = PermissionManager.Instance.HasAccess(FeatureIds.MatterClassificationsProperty,
                    BTFeaturePermission.Actions.Read, this.Context);

                    if (l_CanFilter)
                    {
                        return CreateClassificationFilter(key, ClassIds.GetDerivedClassIds(typeof(Matter), true),
                            IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationItemIds,
                            IndexedMatterAttributes.ClassificationDefIds, AccountAgingReportAttributes.MatterClassificationItemIds,
                            AccountAgingReportAttributes.MatterClassificationDefIds, loadItems: loadItems);
                    }
                    return null;
                case AccountAgingReportType.Client:
                    // Client reports first try the key as an actor classification, on the client
                    // actor through the table alias "cl".
                    ClassificationFilter l_ClassificationFilter = CreateClassificationFilter(key, c_ActorClassIds,
                        IndexedDataEntity.Actor, IndexedActorAttributes.ClassificationItemIds,
                        IndexedActorAttributes.ClassificationDefIds, AccountAgingReportAttributes.ActorClassificationItemIds,
                        AccountAgingReportAttributes.ActorClassificationDefIds, tableAlias: "cl", loadItems: loadItems);

                    // A null result means the key is not an actor classification. The key is then
                    // tried as a supplier classification or a client classification, depending on
                    // SupplierOnly. Both fallbacks write to the ClientClassification aliases, so
                    // the report reads supplier and client classifications from the same columns.
                    if (l_ClassificationFilter == null)
                    {

                        if (SupplierOnly)
                        {
                            l_ClassificationFilter = CreateClassificationFilter(key,
                                           new int[] { ClassIds.Get(typeof(SupplierBO)) },
                                           IndexedDataEntity.Supplier, IndexedSupplierAttributes.ClassificationItemIds,
                                           IndexedSupplierAttributes.ClassificationDefIds, AccountAgingReportAttributes.ClientClassificationItemIds,
                                           AccountAgingReportAttributes.ClientClassificationDefIds, loadItems: loadItems);
                        }
                        else
                        {

                            l_ClassificationFilter = CreateClassificationFilter(key,
                                           new int[] { ClassIds.Get(typeof(ClientBO)) },
                                           IndexedDataEntity.Client, IndexedClientAttributes.ClassificationItemIds,
                                           IndexedClientAttributes.ClassificationDefIds, AccountAgingReportAttributes.ClientClassificationItemIds,
                                           AccountAgingReportAttributes.ClientClassificationDefIds, loadItems: loadItems);
                        }
                    }
                    return l_ClassificationFilter;
                case AccountAgingReportType.ERC:
                    // ERC and ERD reports reuse the filter key constants as table aliases. This
                    // points the actor classification at the joined responsible actor.
                    return CreateClassificationFilter(key, c_ActorClassIds,
                        IndexedDataEntity.Actor, IndexedActorAttributes.ClassificationItemIds,
                        IndexedActorAttributes.ClassificationDefIds, AccountAgingReportAttributes.ActorClassificationItemIds,
                        AccountAgingReportAttributes.ActorClassificationDefIds, tableAlias: c_ERCFilterKey, loadItems: loadItems);
                case AccountAgingReportType.ERD:
                    return CreateClassificationFilter(key, c_ActorClassIds,
                        IndexedDataEntity.Actor, IndexedActorAttributes.ClassificationItemIds,
                        IndexedActorAttributes.ClassificationDefIds, AccountAgingReportAttributes.ActorClassificationItemIds,
                        AccountAgingReportAttributes.ActorClassificationDefIds, tableAlias: c_ERDFilterKey, loadItems: loadItems);
                // Payer and PayerMatter reports share one case. Only payer actor classifications
                // are tried here, although GetAllClassificationsFilter also lists matter
                // classifications for PayerMatter when the permission allows.
                case AccountAgingReportType.Payer:
                case AccountAgingReportType.PayerMatter:
                    return CreateClassificationFilter(key, c_ActorClassIds,
                        IndexedDataEntity.Actor, IndexedActorAttributes.ClassificationItemIds,
                        IndexedActorAttributes.ClassificationDefIds, AccountAgingReportAttributes.ActorClassificationItemIds,
                        AccountAgingReportAttributes.ActorClassificationDefIds, tableAlias: "payer", loadItems: loadItems);
                default:
                    return null;
            }
        }
        private ClassificationFilter CreateClassificationFilter(string key, int[] classIds,
            Enum entity, Enum attribute, Enum attributeOnEmpty, Enum asAlias,
            Enum AsAliasOnEmpty, string tableAlias = null, bool loadItems = true)
        {
            // Forwards the arguments, together with this collection's Context and the
            // classification key prefix, to the shared CreateClassifFilter helper. The
            // report-specific overloads only choose entities, attributes and aliases.
            return CreateClassifFilter(key, entity, attribute, attributeOnEmpty,
                Context, loadItems, asAlias, AsAliasOnEmpty, tableAlias, loadItems, classIds,
                c_ClassificationFilterPrefix, c_ClassificationFilterPrefix);
        }

        public IEnumerable<ClassificationFilter> GetAllClassificationsFilter(bool loadItems = false)
        {
            // The report type is read once at the start, so every branch works on the same value.
            AccountAgingReportType l_ReportType = ReportType;
            switch (l_ReportType)
            {
                case AccountAgingReportType.Matter:
                    bool l_CanFilter = PermissionManager.Instance.HasAccess(FeatureIds.MatterClassificationsProperty,
                  BTFeaturePermission.Actions.Read, this.Context);

                    if (l_CanFilter)
                    {
                        // Without read access to matter classifications, a Matter report gets null
                        // rather than an empty list. Callers check for null before using the
                        // result.
                        return GetAllClassificationsFilter(ClassIds.GetDerivedClassIds(typeof(Matter), true), IndexedDataEntity.Matter,
                            IndexedMatterAttributes.ClassificationItemIds,
                            IndexedMatterAttributes.ClassificationDefIds, AccountAgingReportAttributes.MatterClassificationItemIds,
                            AccountAgingReportAttributes.MatterClassificationDefIds, loadItems: loadItems);
                    }
                    return null;
                case AccountAgingReportType.Client:
                    // ToList makes the actor filters a concrete list, so the supplier or client
                    // filters can be appended to it below.
                    List<ClassificationFilter> l_Filters = GetAllClassificationsFilter(c_ActorClassIds, IndexedDataEntity.Actor,
                            IndexedActorAttributes.ClassificationItemIds,
                            IndexedActorAttributes.ClassificationDefIds, AccountAgingReportAttributes.ActorClassificationItemIds,
                            AccountAgingReportAttributes.ActorClassificationDefIds, "cl", loadItems: loadItems).ToList();

                    IEnumerable<ClassificationFilter> l_thirdsFilters;
                    if (SupplierOnly)
                    {
                        l_thirdsFilters = GetAllClassificationsFilter(new int[] { ClassIds.Get(typeof(SupplierBO)) }, IndexedDataEntity.Supplier,
                                IndexedSupplierAttributes.ClassificationItemIds,
                                IndexedSupplierAttributes.ClassificationDefIds, AccountAgingReportAttributes.ClientClassificationItemIds,
                                AccountAgingReportAttributes.ClientClassificationDefIds, loadItems: loadItems);
                    }
                    else
                    {
                        l_thirdsFilters = GetAllClassificationsFilter(new int[] { ClassIds.Get(typeof(ClientBO)) }, IndexedDataEntity.Client,
                                IndexedClientAttributes.ClassificationItemIds,
                                IndexedClientAttributes.ClassificationDefIds, AccountAgingReportAttributes.ClientClassificationItemIds,
                                AccountAgingReportAttributes.ClientClassificationDefIds, loadItems: loadItems);
                    }

                    // A supplier or client filter is skipped when an actor filter with the same
                    // Key is already present. This keeps keys unique, which CreateFilter depends
                    // on to find a single filter. When both sources produce the same key, the
                    // actor version wins, matching CreateClassificationFilter, which also tries
                    // the actor classification first.
                    foreach (ClassificationFilter filter in l_thirdsFilters)
                    {
                        if (!l_Filters.Any(x => x.Key == filter.Key))
                        {
                            l_Filters.Add(filter);
                        }
                    }
                    return l_Filters;
                case AccountAgingReportType.ERC:
                    return GetAllClassificationsFilter(c_ActorClassIds, IndexedDataEntity.Actor,
                            IndexedActorAttributes.ClassificationItemIds,
                            IndexedActorAttributes.ClassificationDefIds, AccountAgingReportAttributes.ActorClassificationItemIds,
                            AccountAgingReportAttributes.ActorClassificationDefIds, tableAlias: c_ERCFilterKey, loadItems: loadItems);
                case AccountAgingReportType.ERD:
                    return GetAllClassificationsFilter(c_ActorClassIds, IndexedDataEntity.Actor,
                            IndexedActorAttributes.ClassificationItemIds,
                            IndexedActorAttributes.ClassificationDefIds, AccountAgingReportAttributes.ActorClassificationItemIds,
                            AccountAgingReportAttributes.ActorClassificationDefIds, tableAlias: c_ERDFilterKey, loadItems: loadItems);
                case AccountAgingReportType.Payer:
                    return GetAllClassificationsFilter(c_ActorClassIds, IndexedDataEntity.Actor,
                           IndexedActorAttributes.ClassificationItemIds,
                           IndexedActorAttributes.ClassificationDefIds, AccountAgingReportAttributes.ActorClassificationItemIds,
                           AccountAgingReportAttributes.ActorClassificationDefIds, tableAlias: "payer", loadItems: loadItems);
                case AccountAgingReportType.PayerMatter:
                    // PayerMatter combines payer actor classifications with matter
                    // classifications. No duplicate-key check is made here, unlike the Client
                    // case. Matter classifications are added only with the matter-classification
                    // read permission, so without it only the payer filters are returned.
                    List<ClassificationFilter> l_PayerMatterFilters = new List<ClassificationFilter>();
                    l_PayerMatterFilters.AddRange(GetAllClassificationsFilter(c_ActorClassIds, IndexedDataEntity.Actor,
                           IndexedActorAttributes.ClassificationItemIds,
                           IndexedActorAttributes.ClassificationDefIds, AccountAgingReportAttributes.ActorClassificationItemIds,
                           AccountAgingReportAttributes.ActorClassificationDefIds, tableAlias: "payer", loadItems: loadItems));
                    if (PermissionManager.Instance.HasAccess(FeatureIds.MatterClassificationsProperty,
                        BTFeaturePermission.Actions.Read, this.Context))
                    {
                        l_PayerMatterFilters.AddRange(GetAllClassificationsFilter(ClassIds.GetDerivedClassIds(typeof(Matter), true), IndexedDataEntity.Matter,
                            IndexedMatterAttributes.ClassificationItemIds,
                            IndexedMatterAttributes.ClassificationDefIds, AccountAgingReportAttributes.MatterClassificationItemIds,
                            AccountAgingReportAttributes.MatterClassificationDefIds, loadItems: loadItems));
                    }
                    return l_PayerMatterFilters;
                default:
                    return null;
            }
        }

        private IEnumerable<ClassificationFilter> GetAllClassificationsFilter(int[] classIds, Enum entity, Enum attribute, Enum attributeOnEmpty, Enum asAlias,
           Enum AsAliasOnEmpty, string tableAlias = null, bool loadItems = false)
        {
            // The final true is passed on to BTFilter.CreateAllClassificationFilters, while the
            // private single-filter overload passes loadItems in that position instead. Both use
            // this collection's Context.
            return BTFilter.CreateAllClassificationFilters(classIds, entity, attribute, attributeOnEmpty,
                Context, loadItems, asAlias, AsAliasOnEmpty, tableAlias, true);
        }
    }
}
