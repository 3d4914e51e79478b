/*
 * Builds the filter set for an aging report, where the filters offered depend on the ReportType
 * property. Each private Create* builder checks ReportType and returns null when its filter does
 * not apply. GetDefaultFilters and GetAllFilters gather the builders' results with AddIfNotNull,
 * and CreateFilter rebuilds a single filter from its key. When loadItems is true, the builders
 * fill each filter with choices: actors whose ids occur in the report's own data, info bureaus,
 * localized pricing modes, or classification definitions. ReportType has to be set before
 * Initialize or any create call, because it decides both which filters exist and the key that
 * GetFiltersKey returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities;
using OBVATO.Core.DataAccess;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using OBVATO.Classes;
using OBVATO.Classes.Reflection;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Filter collection for a TECAgingReport, built according to ReportType.
    /// </summary>
    public class TECAgingReportFilters : FilterCollection
    {
        #region Constants
        /// <summary>
        /// CreateFilter switches on these keys, so a filter built with one of them can be recreated
        /// from its key alone. c_MatterFilterGroup is the group key that every filter built
        /// directly in this class is given.
        /// </summary>
        public const string c_ERCFilterKey = "erc";
        public const string c_ERDFilterKey = "erd";
        public const string c_InfobureauFilterKey = "infobureau";
        public const string c_MatterTypeFilterKey = "matter_types";
        public const string c_MatterPricingFilterKey = "matter_pricing";
        public const string c_EmployeeFilterKey = "employee";
        public const string c_ResponsibleFilterKey = "responsibles";
        public const string c_MatterFilterGroup = "matter";
        #endregion

        #region Variables
        /// <summary>
        /// Cache behind IndexedMatterFilter. It stays null until that property is first read.
        /// </summary>
        private IndexedMatterFilters m_IndexedMatterFilter = null;

        #endregion

        #region Constructors
        public TECAgingReportFilters(Context context) : base(context)
        {
            
        }

        #endregion

        #region Properties
        /// <summary>
        /// Read by every builder and by GetFiltersKey, so changing it after Initialize leaves the
        /// already added filters out of step with the new type.
        /// </summary>
        public TECAgingReportType ReportType
        {
            get;        set;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Joins the type's full name and the report type, for example
        /// "OBVATO.Core.DataObjects.TECAgingReportFilters_Matter", so each report type gets its own
        /// key.
        /// </summary>
        protected override string GetFiltersKey()
        {
            return this.GetType().FullName + "_" + this.ReportType.ToString();
        }

        /// <summary>
        /// The default filters for the current ReportType are added before base.Initialize runs, so
        /// base initialization finds them already in the collection. A null or empty default list
        /// adds nothing.
        /// </summary>
        public override void Initialize(bool loadItems = true)
        {
            IEnumerable<IFilter> defaultFilters = this.GetDefaultFilters(loadItems);
            if (defaultFilters != null && defaultFilters.Any())
            {
                this.AddRange(defaultFilters);
            }

            base.Initialize(loadItems);
        }
        /// <summary>
        /// Maps a key to the builder that handles it. The result is null when that filter does not
        /// apply to the current ReportType, for example the "erd" key under a Client report.
        /// </summary>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {

                case c_EmployeeFilterKey:
                    return this.CreateEmployeeFilter(loadItems);

                case c_InfobureauFilterKey:
                    return this.CreateInfoBureauFilter(loadItems);

                case c_MatterTypeFilterKey:
                    return this.CreateMatterTypeFilter(loadItems);

                case c_ERDFilterKey:
                    return this.CreateERDFilter(loadItems);

                case c_ERCFilterKey:
                    return this.CreateERCFilter(loadItems);

                case c_MatterPricingFilterKey:
                    return this.CreateMatterPricingFilter(loadItems);

                case c_ResponsibleFilterKey:
                    return this.CreateResponsibleFilter(loadItems);

                default:

                    // Classification filter keys are recognized by the
                    // c_ClassificationFilterPrefix prefix and keep the full key, so the builder
                    // can tell which classification is wanted.
                    if (key.StartsWith(c_ClassificationFilterPrefix))
                    {
                        return this.CreateClassificationFilter(key, loadItems);
                    }

                    // Keys beginning with "refrole" go to CreateReferenceRoleFilter, with
                    // "refrole" passed as both of its string arguments.
                    if (key.StartsWith("refrole"))
                    {
                        return this.CreateReferenceRoleFilter(key, "refrole","refrole");
                    }
                    // Any other key is left to the base collection.
                    return base.CreateFilter(key, loadItems);
            }
        }

        /// <summary>
        /// Gives the same filters as GetDefaultFilters, in the same order, followed by the
        /// reference role filters. Filters that do not apply to the ReportType are dropped by
        /// AddIfNotNull.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            List<IFilter> filters = new List<IFilter>();

            filters.AddIfNotNull(this.CreateEmployeeFilter(loadItems));
            filters.AddIfNotNull(this.CreateInfoBureauFilter(loadItems));
            filters.AddIfNotNull(this.CreateMatterTypeFilter(loadItems));
            filters.AddIfNotNull(this.CreateERDFilter(loadItems));
            filters.AddIfNotNull(this.CreateERCFilter(loadItems));
            filters.AddIfNotNull(this.CreateMatterPricingFilter(loadItems));
            filters.AddIfNotNull(this.CreateResponsibleFilter(loadItems));

            // Null for report types without classification support, and for Matter reports when
            // the permission check fails, so it is checked before AddRange.
            IEnumerable<ClassificationFilter> classificationFilters = this.GetAllClassificationsFilter(loadItems);
            if (classificationFilters != null && classificationFilters.Any())
            {
                filters.AddRange(classificationFilters);
            }

            // Only this method adds the reference role filters in bulk. The default set lacks
            // them, so they reach the collection only through this list or through CreateFilter
            // with a "refrole" key.
            IEnumerable<IFilter> refRoleFilters = this.GetAllReferenceRolesFilter("refrole");
            if (refRoleFilters != null && refRoleFilters.Any())
            {
                filters.AddRange(refRoleFilters);
            }

            return filters;
        }
        /// <summary>
        /// Used by Initialize to seed the collection. It gives the fixed filters for the ReportType
        /// and then the classification filters.
        /// </summary>
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            List<IFilter> filters = new List<IFilter>();

            filters.AddIfNotNull(this.CreateEmployeeFilter(loadItems));
            filters.AddIfNotNull(this.CreateInfoBureauFilter(loadItems));
            filters.AddIfNotNull(this.CreateMatterTypeFilter(loadItems));
            filters.AddIfNotNull(this.CreateERDFilter(loadItems));
            filters.AddIfNotNull(this.CreateERCFilter(loadItems));
            filters.AddIfNotNull(this.CreateMatterPricingFilter(loadItems));
            filters.AddIfNotNull(this.CreateResponsibleFilter(loadItems));

            IEnumerable<ClassificationFilter> classificationFilters = this.GetAllClassificationsFilter(loadItems);
            if (classificationFilters != null && classificationFilters.Any())
            {
                filters.AddRange(classificationFilters);
            }

            return filters;
        }
        /// <summary>
        /// Creates the IndexedMatterFilters helper on first access and returns the same instance
        /// afterwards, so CreateResponsibleFilter reuses one helper bound to this Context.
        /// </summary>
        public IndexedMatterFilters IndexedMatterFilter
        {
            get
            {
                if (m_IndexedMatterFilter == null)
                {
                    m_IndexedMatterFilter = new IndexedMatterFilters(this.Context);
                }
                return m_IndexedMatterFilter;
            }
        }
        /// <summary>
        /// Built only for Client, Matter and EmployeeMatter reports; any other type returns null.
        /// It filters matters on ERCActorId, and its AsAlias makes it match the report's ERCId
        /// column.
        /// </summary>
        private IFilter CreateERCFilter(bool loadItems)
        {
            
            if (this.ReportType == TECAgingReportType.Client || this.ReportType == TECAgingReportType.Matter || this.ReportType == TECAgingReportType.EmployeeMatter)
            {
                IntArrayINFilter filter = new IntArrayINFilter(
                CoreStrings.MatterRoleClientResponsible,
                c_ERCFilterKey,
                IndexedDataEntity.Matter,
                IndexedMatterAttributes.ERCActorId, true)
                {
                    AsAlias = TECAgingReportAttributes.ERCId,
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup
                };
                // The empty choice is added before anything else and whatever loadItems is, so the
                // list always starts with it.
                filter.Add(new EmptyFilterItem());
                if (loadItems)
                {
                    // A separate report with the same ReportType supplies the ERCActorId values
                    // that actually occur, so only actors present in the report data are offered.
                    TECAgingReport report = new TECAgingReport(Context)
                    {
                        ReportType = this.ReportType
                    };
                    List<int> ids = report.GetIds(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId);
                    // With no ids the filter keeps only the empty choice.
                    if (ids != null && ids.Count> 0)
                    {
                        IndexedActorCollection col = new IndexedActorCollection(this.Context);
                        // Sorting by name puts the choices in alphabetical order after the empty
                        // choice.
                        col.SortDescriptor.Add(IndexedDataEntity.Actor, IndexedActorAttributes.Name, SortOrder.Ascending);
                        // Names are added only when Query returns 0. Any other return leaves the
                        // filter with just the empty choice.
                        if (col.Query(new System.Enum[]{StandardAttributes.Id, IndexedActorAttributes.Name
                            }, new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In)) == 0)
                        {
                            foreach(IndexedActor actor in col.Cast<IndexedActor>())
                            {
                                // The item value is the actor id, which the filter matches against
                                // ERCActorId, and the text shown is the actor's name.
                                filter.Add(new FilterItem(actor.Id, actor.Name));
                            }
                        }
                    }

                }
                return filter;
            }
            return null;   
        }
        /// <summary>
        /// Built only for Matter and EmployeeMatter reports. It follows the same steps as
        /// CreateERCFilter, but on the matter's ResponsibleId, with the report's ERDId column as
        /// alias.
        /// </summary>
        private IFilter CreateERDFilter(bool loadItems)
        {
            
            if (this.ReportType == TECAgingReportType.Matter || this.ReportType == TECAgingReportType.EmployeeMatter)
            {
                IntArrayINFilter filter = new IntArrayINFilter(
                CoreStrings.MatterRoleMatterResponsible,
                c_ERDFilterKey,
                IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true)
                {
                    AsAlias = TECAgingReportAttributes.ERDId,
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup
                };
                // As in the ERC filter, the empty choice comes first whether or not items are
                // loaded.
                filter.Add(new EmptyFilterItem());
                if (loadItems)
                {
                    TECAgingReport report = new TECAgingReport(Context)
                    {
                        ReportType = this.ReportType
                    };
                    // Only responsible ids that occur in this report type's data become choices,
                    // named after actors loaded in name order.
                    List<int> ids = report.GetIds(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId);
                    if (ids != null && ids.Count > 0)
                    {
                        IndexedActorCollection col = new IndexedActorCollection(this.Context);
                        col.SortDescriptor.Add(IndexedDataEntity.Actor, IndexedActorAttributes.Name, SortOrder.Ascending);
                        if (col.Query(new System.Enum[]{StandardAttributes.Id, IndexedActorAttributes.Name
                            }, new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In)) == 0)
                        {
                            foreach(IndexedActor actor in col.Cast<IndexedActor>())
                            {
                                filter.Add(new FilterItem(actor.Id, actor.Name));
                            }
                        }
                    }

                }
                return filter;
            }
            return null;
        }
        /// <summary>
        /// Built only for ERC and ERD reports, and only when the permission check with -735 passes.
        /// Otherwise the result is null.
        /// </summary>
        private IFilter CreateResponsibleFilter(bool loadItems)
        {
            if (this.ReportType == TECAgingReportType.ERC || this.ReportType == TECAgingReportType.ERD)
            {
                if (Singleton<PermissionManager>.Instance.HasAccess(-735, 1, this.Context))
                {
                    // The helper builds the filter. The label is the matter responsible role for
                    // ERD and the client responsible role for ERC.
                    IntArrayINFilter filter = this.IndexedMatterFilter.CreateResponsibleFilter(loadItems, this.ReportType == TECAgingReportType.ERD ? CoreStrings.MatterRoleMatterResponsible : CoreStrings.MatterRoleClientResponsible);
                    // The helper's result can be null, and then it is returned unchanged. A
                    // non-null filter gets the alias of the report column for its type, ERDId or
                    // ERCId, so it applies to that report's rows.
                    if (filter != null)
                    {
                        if (this.ReportType == TECAgingReportType.ERD)
                        {
                            filter.AsAlias = TECAgingReportAttributes.ERDId;
                        }
                        if (this.ReportType == TECAgingReportType.ERC)
                        {
                            filter.AsAlias = TECAgingReportAttributes.ERCId;
                        }
                    }
                    return filter;
                }
            }
            return null;
        }
        /// <summary>
        /// Built only for Matter and EmployeeMatter reports. Unlike most filters here it gets no
        /// empty choice.
        /// </summary>
        private IFilter CreateMatterTypeFilter(bool loadItems)
        {
            if (this.ReportType == TECAgingReportType.Matter || this.ReportType == TECAgingReportType.EmployeeMatter)
            {
                IntArrayINFilter filter = new IntArrayINFilter(
                CoreStrings.MatterTypes,
                c_MatterTypeFilterKey,
                IndexedDataEntity.Matter,
                IndexedMatterAttributes.Type, false)
                {
                    AsAlias = TECAgingReportAttributes.MatterType,
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup
                };
                
                if (loadItems)
                {
                   // The choices come from the MatterTypes classification system through
                   // PopulateSystemClassDefFilter.
                   PopulateSystemClassDefFilter(filter, ClassificationSystemIds.MatterTypes, base.Context, false);

                }
                return filter;
            }
            return null;
        }
        /// <summary>
        /// Built only for Matter and EmployeeMatter reports. It filters on the matter's
        /// PricingMode.
        /// </summary>
        private IFilter CreateMatterPricingFilter(bool loadItems)
        {
            if (this.ReportType == TECAgingReportType.Matter || this.ReportType == TECAgingReportType.EmployeeMatter)
            {
                IntArrayINFilter filter = new IntArrayINFilter(
                CoreStrings.Tarification,
                c_MatterPricingFilterKey,
                IndexedDataEntity.Matter,
                IndexedMatterAttributes.PricingMode, false)
                {
                    AsAlias = TECAgingReportAttributes.PricingMode,
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup
                };
                // The empty choice is added before any pricing mode and does not depend on
                // loadItems.
                filter.Add(new EmptyFilterItem());
                if (loadItems)
                {
                    // The pricing modes come from the "matter_pricing_mode" localizable string
                    // list. If that list is null, only the empty choice is left.
                    LocalizableStringList localStrings = Singleton<LocalizableStringManager>.Instance.GetStringList("matter_pricing_mode", this.Context);
                    if(localStrings != null)
                    {
                        foreach (LocalizableString localString in localStrings)
                        {
                            // The value is the string's SystemId, which is compared with
                            // PricingMode, and the text is its localized Value.
                            filter.Add(new FilterItem(localString.SystemId, localString.Value));
                        }
                    }
                }
                return filter;
            }
            return null;
        }
        /// <summary>
        /// Chooses where the info bureau is read from. Matter and EmployeeMatter reports use the
        /// matter's own InfoBureauId with no table alias. ERC and ERD reports use the employee's
        /// InfoBureauId under the "erce" or "erde" alias. Every other report type gets null.
        /// </summary>
        private IFilter CreateInfoBureauFilter(bool loadItems)
        {
            switch (this.ReportType)
            {
                case TECAgingReportType.Matter:
                case TECAgingReportType.EmployeeMatter:
                    return this.CreateInfoBureauFilter(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, null, loadItems);


                case TECAgingReportType.ERC:
                    return this.CreateInfoBureauFilter(BusinessEntity.Employee, EmployeeAttributes.InfoBureauId, "erce", loadItems);

                case TECAgingReportType.ERD:
                    return this.CreateInfoBureauFilter(BusinessEntity.Employee, EmployeeAttributes.InfoBureauId, "erde", loadItems);


                default:
                    return null;
            }
        }
        /// <summary>
        /// Every variant uses the same key and the InfoBureauId alias, so the report column is the
        /// same whatever the source table.
        /// </summary>
        private IFilter CreateInfoBureauFilter(Enum entity, Enum attribute, string tableAlias, bool loadItems)
        {
            IntArrayINFilter filter = new IntArrayINFilter(
                CoreStrings.BureauTitle, 
                c_InfobureauFilterKey,
                entity, 
                attribute, false)
            {
                AsAlias = TECAgingReportAttributes.InfoBureauId,
                GroupKey = c_MatterFilterGroup,
                GroupName = CoreStrings.MatterFilterGroup,
                TableAlias = tableAlias
            }; 

            // The choices are every info bureau in the collection, in the order the query returns
            // them and with no empty choice. The Query return value is not checked before
            // iterating.
            if (loadItems)
            {
                InfoBureauCollection col = new InfoBureauCollection(this.Context);
                col.Query(new Enum[] { StandardAttributes.Id, InfoBureauAttributes.Identifiant });
                foreach (InfoBureau ib in col)
                {
                    filter.Add(new FilterItem(ib.Id, ib.Identifiant));
                }
            }

            return filter;
           }

        /// <summary>
        /// Built only for Employee, EmployeeCode and EmployeeMatter reports.
        /// </summary>
        private IFilter CreateEmployeeFilter(bool loadItems)
        {
            if (this.ReportType == TECAgingReportType.Employee || this.ReportType == TECAgingReportType.EmployeeCode || this.ReportType == TECAgingReportType.EmployeeMatter)
            {
                DATECAgingByEmployeeReport reportDA = new DATECAgingByEmployeeReport(this.Context.Storage);
                // Picks the first non-null actor id from the "tea", "faa" and "erd_actor" columns.
                // For example, a row with no "tea" id, "faa" id 12 and "erd_actor" id 30 gives 12.
                Litteral lit = new Litteral("coalesce(" + reportDA.Column("tea", IndexedDataEntity.Actor, StandardAttributes.Id) +
                    "," + reportDA.Column("faa", IndexedDataEntity.Actor, StandardAttributes.Id) + ", " + reportDA.Column("erd_actor", IndexedDataEntity.Actor, StandardAttributes.Id) + ")");
               
                // The filter carries the coalesce expression as AttributeLitteral, under the
                // report's EmployeeId column name, and AsAlias sets the EmployeeId column as well.
                IntArrayINFilter filter = new IntArrayINFilter(
                CoreStrings.EmployeeClassTypeName,
                c_EmployeeFilterKey,
                IndexedDataEntity.Actor,
                IndexedActorAttributes.Name, true)
                {
                    AttributeLitteral = lit,
                    AttributeLitteralAlias = reportDA.Column(TECAgingReportAttributes.EmployeeId),
                    AsAlias = TECAgingReportAttributes.EmployeeId,
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup
                };
                // The empty choice goes in first, before any employee name.
                filter.Add(new EmptyFilterItem());
                if (loadItems)
                {
                    TECAgingReport report = new TECAgingReport(Context)
                    {
                        ReportType = this.ReportType
                    };
                    // The ids come from the same coalesce expression the filter uses, so every
                    // choice offered matches a value that expression yields in the report.
                    List<int> ids = report.GetIds(lit, reportDA.Column(TECAgingReportAttributes.EmployeeId), null, true);
                    if (ids != null && ids.Count > 0)
                    {
                        IndexedActorCollection col = new IndexedActorCollection(this.Context);
                        col.SortDescriptor.Add(IndexedDataEntity.Actor, IndexedActorAttributes.Name, SortOrder.Ascending);
                        // As with the ERC and ERD filters, names are added only when Query returns
                        // 0. They are sorted by actor name.
                        if (col.Query(new System.Enum[]{StandardAttributes.Id, IndexedActorAttributes.Name
                            }, new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In)) == 0)
                        {
                            foreach(IndexedActor actor in col.Cast<IndexedActor>())
                            {
                                filter.Add(new FilterItem(actor.Id, actor.Name));
                            }
                        }
                    }

                }
                return filter;
            }
            return null;
        }
        /// <summary>
        /// Builds one classification filter for a key, according to ReportType. Matter and
        /// EmployeeMatter reports need the -743 permission, and without it the result is null.
        /// </summary>
        public ClassificationFilter CreateClassificationFilter(string key, bool loadItems = true)
        {
           switch (this.ReportType)
            {
                case TECAgingReportType.Matter:
                case TECAgingReportType.EmployeeMatter:
                    if (Singleton<PermissionManager>.Instance.HasAccess(-743, 1, this.Context))
                    {
                        // Matter classifications cover all classes derived from Matter and use the
                        // matter's classification item and definition ids with no table alias.
                        return CreateClassificationFilter(key, ClassIds.GetDerivedClassIds(typeof(Matter), true), IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationItemIds,
                        IndexedMatterAttributes.ClassificationDefIds, TECAgingReportAttributes.MatterClassificationItemIds, TECAgingReportAttributes.MatterClassificationDefIds,
                         null, loadItems);
                    }
                    return null;

                case TECAgingReportType.Client:
                    // A Client report first tries the actor classifications through the
                    // "client_actor" alias. Only when that returns null does it try client-level
                    // classifications on ClientBO, so when both could build the key, the actor
                    // filter wins.
                    return CreateClassificationFilter(key, new int[] { ClassIds.Get(typeof(Actor)), ClassIds.Get(typeof(PhysicalActor)), ClassIds.Get(typeof(MoralActor)) },
                        IndexedDataEntity.Actor, IndexedActorAttributes.ClassificationItemIds, IndexedActorAttributes.ClassificationDefIds, 
                        TECAgingReportAttributes.ActorClassificationItemIds, TECAgingReportAttributes.ActorClassificationDefIds, "client_actor", loadItems)
                        ??
                        CreateClassificationFilter(key, new int[] { ClassIds.Get(typeof(ClientBO)) }, 
                        IndexedDataEntity.Client, IndexedClientAttributes.ClassificationItemIds, IndexedClientAttributes.ClassificationDefIds, 
                        TECAgingReportAttributes.ClientClassificationItemIds, TECAgingReportAttributes.ClientClassificationDefIds, null, loadItems);

                case TECAgingReportType.ERC:
                    // An ERC report reads actor classifications through the "erc_actor" alias.
                    return CreateClassificationFilter(key, new int[] { ClassIds.Get(typeof(Actor)), ClassIds.Get(typeof(PhysicalActor)), ClassIds.Get(typeof(MoralActor)) },
                        IndexedDataEntity.Actor, IndexedActorAttributes.ClassificationItemIds, IndexedActorAttributes.ClassificationDefIds, 
                        TECAgingReportAttributes.ActorClassificationItemIds, TECAgingReportAttributes.ActorClassificationDefIds, "erc_actor", loadItems);

                case TECAgingReportType.ERD:
                    // An ERD report does the same through the "erd_actor" alias.
                    return CreateClassificationFilter(key, new int[] { ClassIds.Get(typeof(Actor)), ClassIds.Get(typeof(PhysicalActor)), ClassIds.Get(typeof(MoralActor)) },
                        IndexedDataEntity.Actor, IndexedActorAttributes.ClassificationItemIds, IndexedActorAttributes.ClassificationDefIds,
                        TECAgingReportAttributes.ActorClassificationItemIds, TECAgingReportAttributes.ActorClassificationDefIds, "erd_actor", loadItems);


                // Employee and EmployeeCode reports, and any other type, get no classification
                // filter.
                default:

                    return null;
            }

        }
        /// <summary>
        /// Passes everything on to CreateClassifFilter with this Context, giving loadItems in two
        /// positions and c_ClassificationFilterPrefix for the last two parameters. The
        /// definition-id attribute and alias go in as the "on empty" pair.
        /// </summary>
        private ClassificationFilter CreateClassificationFilter(string key, int[] classIds, Enum entity, Enum attribute, Enum attributeOnEmpty, Enum asAlias, Enum AsAliasOnEmpty, 
            string tableAlias, bool loadItems = true)
        {
            return this.CreateClassifFilter(key, entity, attribute, attributeOnEmpty, this.Context, loadItems, asAlias, AsAliasOnEmpty, tableAlias, loadItems, classIds, c_ClassificationFilterPrefix,
                        c_ClassificationFilterPrefix);
        }
        /// <summary>
        /// Builds every classification filter for the ReportType. It follows the same choices and
        /// the same -743 permission check for matters as CreateClassificationFilter.
        /// </summary>
        public IEnumerable<ClassificationFilter> GetAllClassificationsFilter(bool loadItems = false)
        {
            switch (this.ReportType)
            {
                case TECAgingReportType.Matter:
                case TECAgingReportType.EmployeeMatter:
                    if (Singleton<PermissionManager>.Instance.HasAccess(-743, 1, this.Context))
                    {
                        return GetAllClassificationsFilter(ClassIds.GetDerivedClassIds(typeof(Matter), true), IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationItemIds,
                        IndexedMatterAttributes.ClassificationDefIds, TECAgingReportAttributes.MatterClassificationItemIds, TECAgingReportAttributes.MatterClassificationDefIds,
                       null, loadItems);
                        
                    }
                    return null;
                case TECAgingReportType.Client:
                    // Client-level classification filters, built first but merged in last.
                    IEnumerable<ClassificationFilter> filters = GetAllClassificationsFilter(new int[] { ClassIds.Get(typeof(ClientBO))},
                        IndexedDataEntity.Client, IndexedClientAttributes.ClassificationItemIds, IndexedClientAttributes.ClassificationDefIds, TECAgingReportAttributes.ClientClassificationItemIds,
                        TECAgingReportAttributes.ClientClassificationDefIds, null, loadItems);

                    // The actor classifications through "client_actor" start the result, so on a
                    // clash their version is the one kept.
                    List<ClassificationFilter> result = GetAllClassificationsFilter(new int[] { ClassIds.Get(typeof(Actor)), ClassIds.Get(typeof(PhysicalActor)), ClassIds.Get(typeof(MoralActor)) },
                        IndexedDataEntity.Actor, IndexedActorAttributes.ClassificationItemIds, IndexedActorAttributes.ClassificationDefIds, TECAgingReportAttributes.ActorClassificationItemIds,
                        TECAgingReportAttributes.ActorClassificationDefIds, "client_actor", loadItems).ToList();

                    // A client filter is added only if no filter already in the result has the
                    // same Key. For example, if both sets build key K, only the actor filter for K
                    // stays, and each key appears at most once.
                    foreach (ClassificationFilter filter in filters)
                    {
                        if (!result.Any(x => x.Key == filter.Key))
                        {
                            result.Add(filter);
                        }

                    }
                    return result;

                case TECAgingReportType.ERC:
                    // ERC reports get the actor classification filters through the "erc_actor"
                    // alias, with no merge.
                    return GetAllClassificationsFilter(new int[] { ClassIds.Get(typeof(Actor)), ClassIds.Get(typeof(PhysicalActor)), ClassIds.Get(typeof(MoralActor)) },
                        IndexedDataEntity.Actor, IndexedActorAttributes.ClassificationItemIds, IndexedActorAttributes.ClassificationDefIds,
                        TECAgingReportAttributes.ActorClassificationItemIds, TECAgingReportAttributes.ActorClassificationDefIds, "erc_actor", loadItems);

                case TECAgingReportType.ERD:
                    // ERD reports get the same set through the "erd_actor" alias.
                    return GetAllClassificationsFilter(new int[] { ClassIds.Get(typeof(Actor)), ClassIds.Get(typeof(PhysicalActor)), ClassIds.Get(typeof(MoralActor)) },
                        IndexedDataEntity.Actor, IndexedActorAttributes.ClassificationItemIds, IndexedActorAttributes.ClassificationDefIds,
                        TECAgingReportAttributes.ActorClassificationItemIds, TECAgingReportAttributes.ActorClassificationDefIds, "erd_actor", loadItems);

                default:

                    return null;
            }

        }
        /// <summary>
        /// Passes these arguments on to BTFilter.CreateAllClassificationFilters with this Context,
        /// and true as its last argument.
        /// </summary>
        private IEnumerable<ClassificationFilter> GetAllClassificationsFilter(int[] classIds, Enum entity, Enum attribute, Enum attributeOnEmpty, 
            Enum asAlias, Enum asAliasOnEmpty, string tableAlias, bool loadItems = false)
        {
            return BTFilter.CreateAllClassificationFilters(classIds, entity, attribute, attributeOnEmpty, this.Context, loadItems, asAlias, asAliasOnEmpty, tableAlias, true);
        }
        #endregion
    }
}
