using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// La classe des filtres de l'éditon d'un rapport de dossiers
    /// </summary>
    public class MatterReportFilters : FilterCollection
    {
        #region Constants

        /// <summary>
        /// Clé du critère relatif aux gestionnaires de dossiers
        /// </summary>
        public const string c_CustomAssigneesKey = "custom_assignees";
        /// <summary>
        /// Clé du critère de plage de date relatif aux dates d'ouverture et de clôture du dossier
        /// </summary>
        public const string c_StartEndTimeMatterKey = "start_end_time_matter";
        /// <summary>
        /// Clé du critère de plage de date relatif aux dates d'ouverture du dossier
        /// </summary>
        public const string c_StartTimeMatterKey = "start_time_matter";
        /// <summary>
        /// Clé du critère de plage de date relatif aux dates de clôture du dossier
        /// </summary>
        public const string c_EndTimeMatterKey = "end_time_matter";
        /// <summary>
        /// Clé du critère relatif aux types de dossiers
        /// </summary>
        public const string c_MatterTypeKey = "types";
        /// <summary>
        /// Clé du critère relatif aux systèmes de tarification des dossiers
        /// </summary>
        public const string c_MatterPriceModeKey = "price_mode";
        /// <summary>
        /// Clé du critère relatif aux structures des dossiers
        /// </summary>
        public const string c_MatterStateKey = "state";
        /// <summary>
        /// Clé du critère relatif aux responsables du dossier
        /// </summary>
        public const string c_ResponsibleKey = "responsibles";
        /// <summary>
        /// Clé du critère relatif au collaborateurs du dossier
        /// </summary>
        public const string c_AssigneesKey = "assignees";
        /// <summary>
        /// Clé du critère relatif aux bureaux d'information des personnes morales du dossier
        /// </summary>
        public const string c_InfoBureauKey = "infobureau";
        /// <summary>
        /// Clé du critère relatif aux mur de Chine
        /// </summary>
        public const string c_ChinaWallKey = "chinawall";
        /// <summary>
        /// Clé du critère relatif aux conflits
        /// </summary>
        public const string c_HasConflictKey = "has_conflict";
        /// <summary>
        /// Clé du critère relatif aux conflits à valider
        /// </summary>
        public const string c_HasConflictToValidate = "has_conflict_to_validate";
        /// <summary>
        /// Clé du groupe du critère relatif à un dossier
        /// </summary>
        public const string c_MatterFilterGroup = "matter";

        #endregion

        #region Members

        static private int[] m_ObjectClassIds;

        #endregion

        #region Constructors

        static MatterReportFilters()
        {
            // These are the class ids whose classifications apply to matter filters. They are
            // computed once per type and shared by every instance.
            m_ObjectClassIds = new int[] {
                ClassIds.Get(typeof(Matter)),
                ClassIds.Get(typeof(CorporateBookMatter)),
                ClassIds.Get(typeof(DevMatter)),
                ClassIds.Get(typeof(FormMatter))
            };
        }

        public MatterReportFilters(Context context) : base(context) { }

        #endregion

        #region Properties
        /// <summary>
        /// Identifiant des gestionnaires pris en compte par le filtre des gestionnaires recommandés par l'IA
        /// </summary>
        public int[] CustomAssignees { get ; set ; }

        #endregion
        #region FilterCollection Members

        /// <summary>
        /// Intialise la collection de filtres
        /// </summary>
        /// <inheritdoc/>
        public override void Initialize(bool loadItems = true)
        {
            // The default filters are added before the base initialisation runs, so the base step
            // sees them. Filters the user is not allowed to use come back null and are skipped.
            var filters = GetDefaultFilters(loadItems);
            if (filters != null && filters.Any())
                AddRange(filters);

            base.Initialize(loadItems);
        }

        /// <summary>
        /// Créée un filtre à partir d'une clé
        /// </summary>
        /// <inheritdoc/>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            // Every constant key maps to a creator that returns null when the user lacks the
            // permission, so callers must expect a null filter.
            switch (key)
            {
                case c_CustomAssigneesKey:
                    return CreateCustomAssigneesFilter(loadItems);
                case c_StartEndTimeMatterKey:
                    return CreateStartEndTimeMatterFilter();
                case c_StartTimeMatterKey:
                    return CreateStartTimeMatterFilter();
                case c_EndTimeMatterKey:
                    return CreateEndTimeMatterFilter();
                case c_MatterTypeKey:
                    return CreateMatterTypeFilter(loadItems);
                case c_MatterPriceModeKey:
                    return CreateMatterPriceModeFilter(loadItems);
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
                case c_HasConflictKey:
                    return CreateHasConflictFilter(loadItems);
                case c_HasConflictToValidate:
                    return CreateHasConflictToValidateFilter(loadItems);
                // Keys that match no constant are first tried as a classification prefix and then
                // as "refrole". Any other key is handed to the base collection.
                default:
                    // Classification
                    if (key.StartsWith(c_ClassificationFilterPrefix))
                    {
                        return CreateClassificationFilter(key, loadItems);
                    }
                    // Referecnerole
                    if (key.StartsWith("refrole"))
                    {
                        // The same "refrole" string is passed for both prefix arguments, matching
                        // the prefix that was tested.
                        return CreateReferenceRoleFilter(key, "refrole", "refrole");
                    }
                    return base.CreateFilter(key, loadItems);
            }
        }

        /// <summary>
        /// Liste tous les filtres disponibles
        /// </summary>
        /// <inheritdoc/>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var allFilters = new List<IFilter>();

            allFilters.AddIfNotNull(CreateCustomAssigneesFilter(loadItems));
            allFilters.AddIfNotNull(CreateStartEndTimeMatterFilter());
            allFilters.AddIfNotNull(CreateStartTimeMatterFilter());
            allFilters.AddIfNotNull(CreateEndTimeMatterFilter());
            allFilters.AddIfNotNull(CreateMatterTypeFilter(loadItems));
            allFilters.AddIfNotNull(CreateMatterPriceModeFilter(loadItems));
            allFilters.AddIfNotNull(CreateStatusFilter(loadItems));
            allFilters.AddIfNotNull(CreateResponsibleFilter(loadItems));
            allFilters.AddIfNotNull(CreateAssigneeFilter(loadItems));
            allFilters.AddIfNotNull(CreateInfoBureauFilter(loadItems));
            allFilters.AddIfNotNull(CreateChinaWallFilter(loadItems));
            allFilters.AddIfNotNull(CreateHasConflictFilter(loadItems));
            allFilters.AddIfNotNull(CreateHasConflictToValidateFilter(loadItems));

            var allClassificationFilter = GetAllClassificationsFilter(loadItems);
            if (allClassificationFilter != null && allClassificationFilter.Any())
                allFilters.AddRange(allClassificationFilter);

            // Reference role filters are listed in GetAllFilters but not in GetDefaultFilters, so
            // they are never added by Initialize.
            var allReferenceRolesFilter = GetAllReferenceRolesFilter("refrole");
            if (allReferenceRolesFilter != null && allReferenceRolesFilter.Any())
                allFilters.AddRange(allReferenceRolesFilter);

            return allFilters;
        }

        /// <summary>
        /// Liste les filtres par défaut
        /// </summary>
        /// <inheritdoc/>
        /// <returns>Liste contenant tous les filtres par défaut</returns>
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            var defaultFilters = new List<IFilter>();

            defaultFilters.AddIfNotNull(CreateCustomAssigneesFilter(loadItems));
            defaultFilters.AddIfNotNull(CreateStartEndTimeMatterFilter());
            defaultFilters.AddIfNotNull(CreateStartTimeMatterFilter());
            defaultFilters.AddIfNotNull(CreateEndTimeMatterFilter());
            defaultFilters.AddIfNotNull(CreateMatterTypeFilter(loadItems));
            defaultFilters.AddIfNotNull(CreateMatterPriceModeFilter(loadItems));
            defaultFilters.AddIfNotNull(CreateStatusFilter(loadItems));
            defaultFilters.AddIfNotNull(CreateResponsibleFilter(loadItems));
            defaultFilters.AddIfNotNull(CreateAssigneeFilter(loadItems));
            defaultFilters.AddIfNotNull(CreateInfoBureauFilter(loadItems));
            defaultFilters.AddIfNotNull(CreateHasConflictFilter(loadItems));
            defaultFilters.AddIfNotNull(CreateHasConflictToValidateFilter(loadItems));
            // The China wall filter is placed last here, while GetAllFilters puts it before the
            // conflict filters, so the two lists differ in order.
            defaultFilters.AddIfNotNull(CreateChinaWallFilter(loadItems));

            var defaultClassificationFilter = GetAllClassificationsFilter(loadItems);
            if (defaultClassificationFilter != null && defaultClassificationFilter.Any())
                defaultFilters.AddRange(defaultClassificationFilter);

            return defaultFilters;
        }

        /// <summary>
        /// Syncronise les filtres avec une liste de mots clés ou un critère supplémentaire.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="searchWords">Liste de mots clés servant à synchroniser les filtres</param>
        /// <param name="additionalCriteria">Critère servant à syncroniser les filtres en plus de la liste de mots clés, si présente.</param>
        /// <param name="syncWithSearchWordsOnly">Vrai si les filtres doivent être synchronisés avec la liste de mots clés seulement. Faux si les filtres doivent être synchronisés avec le résultat de la requête 
        /// et les mots clés.</param>
        public override void SyncFilters(Context context, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // The matter-specific sync runs before the base sync.
            BTMatter.SyncMatterReportFilters(context, this, searchWords, additionalCriteria, syncWithSearchWordsOnly);
            base.SyncFilters(context, searchWords, additionalCriteria, syncWithSearchWordsOnly);
        }

        /// <summary>
        /// Met à jours les filtres sélectionnés vers une collection de paramètres (<see cref="FilterCollectionSettings"/>)
        /// </summary>
        /// <inheritdoc cref="FilterCollection.SaveFilters(FilterCollectionSettings)"/>
        public override Status SaveFilters(FilterCollectionSettings settings)
        {
            // The custom assignees key is put first in the saved selection whenever a selection
            // list exists. When the list is null it is left alone and passed on unchanged.
            if (settings.SelectedFilters != null && !settings.SelectedFilters.Contains(c_CustomAssigneesKey))
                settings.SelectedFilters.Insert(0,c_CustomAssigneesKey); // everyone need access to this filter

            return base.SaveFilters(settings);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Crée le filtre relatif aux gestionnaires personnalisés ;
        /// </summary>
        /// <param name="loadItems"></param>
        /// <returns></returns>
        private ImpliquedMatterFilter CreateCustomAssigneesFilter(bool loadItems = true)
        {
            // This filter exists only when CustomAssignees has been set and is not empty, so null
            // and empty arrays both give no filter.
            if (this.CustomAssignees != null && this.CustomAssignees.Length > 0)
            {
                ImpliquedMatterFilter filter = new ImpliquedMatterFilter(CoreStrings.RecognizedCaseworkersFilterText, c_CustomAssigneesKey)
                {
                    CustomAssignees = this.CustomAssignees,
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup
                };

                if (loadItems)
                {
                    // The empty item with id -1 comes before the actors, so it is always the first
                    // choice.
                    filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));

                    IndexedMatterActorCollection indexedMactorCollection = new IndexedMatterActorCollection(this.Context);
                    // Only the ids from CustomAssignees that actually appear as matter actors are
                    // kept, so the actors that are loaded are the ones that have matches.
                    var assigneesIds = indexedMactorCollection.GetIds(IndexedMatterActorAttributes.ActorId, new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.ActorId, this.CustomAssignees.ToArray()));

                    if (assigneesIds != null && assigneesIds.Any())
                    {
                        var indexedActorCol = new IndexedActorCollection(this.Context);
                        indexedActorCol.Load(new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, assigneesIds.ToArray()));

                        foreach (var indexedActor in indexedActorCol.OfType<IndexedActor>())
                        {
                            // HasMatches is set because every listed actor was found among the
                            // matter actors just above.
                            filter.Add(new FilterItem(indexedActor.Id, indexedActor.Name) { HasMatches = true });
                        }
                    }
                }
                return filter;
            }

            return null;
        }

        /// <summary>
        /// Crée le filtre des dates d'ouverture et de clôture des dossiers
        /// </summary>
        /// <returns>Filtre de dates d'ouverture et de clôture des dossiers</returns>
        private IFilter CreateStartEndTimeMatterFilter()
        {
            // The combined range needs read access to both the start date and the end date, while
            // each single-date filter below needs only its own permission.
            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterStartProperty, (int)BTFeaturePermission.Actions.Read, this.Context) &&
                   PermissionManager.Instance.HasAccess(FeatureIds.MatterEndProperty, (int)BTFeaturePermission.Actions.Read, this.Context))
            {
                return new MultiDateRangeFilter(CoreStrings.MatterActiveDateRange, c_StartEndTimeMatterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.Start, IndexedMatterAttributes.End)
                {
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup
                };
            }
            return null;
        }

        /// <summary>
        /// Crée le filtre date de début du dossier
        /// </summary>
        /// <returns>Filtre date de début du dossier</returns>
        private IFilter CreateStartTimeMatterFilter()
        {
            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterStartProperty, (int)BTFeaturePermission.Actions.Read, this.Context))
            {
                return new DateRangeFilter(CoreStrings.OpenedAtFilter, c_StartTimeMatterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.Start)
                {
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup
                };
            }
            return null;
        }

        /// <summary>
        /// Crée le filtre date de fin du dossier
        /// </summary>
        /// <returns>Filtre date de fin du dossier</returns>
        private IFilter CreateEndTimeMatterFilter()
        {
            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterEndProperty, (int)BTFeaturePermission.Actions.Read, this.Context))
            {
                return new DateRangeFilter(CoreStrings.ClosedAtFilter, c_EndTimeMatterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.End)
                {
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup
                };
            }
            return null;

        }

        /// <summary>
        /// Crée le filtre des types des dossiers
        /// </summary>
        /// <param name="loadItems">Vrai pour charger tous les items du filtre, faux sinon</param>
        /// <returns>Filtre sur le type des dossiers</returns>
        public IntArrayINFilter CreateMatterTypeFilter(bool loadItems = true)
        {
            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterTypeProperty, (int)BTFeaturePermission.Actions.Read, this.Context))
            {
                var filter = new IntArrayINFilter(CoreStrings.MatterTypes, c_MatterTypeKey, IndexedDataEntity.Matter, IndexedMatterAttributes.Type)
                {
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup,
                    AsAlias = MatterReportAttributes.Type
                };

                // Type and status items come from their system classification, and the matching id
                // is the classification id.
                if (loadItems)
                    PopulateSystemClassDefFilter(filter, ClassificationSystemIds.MatterTypes, this.Context, false);

                return filter;
            }
            return null;
        }

        /// <summary>
        /// Crée le filtre des modes de facturations des dossiers
        /// </summary>
        /// <param name="loadItems">Vrai pour charger tous les items du filtre, faux sinon</param>
        /// <returns>Filtre sur les modes de facturation des dossiers</returns>
        public IntArrayINFilter CreateMatterPriceModeFilter(bool loadItems = true)
        {
            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterTarificationProperty, (int)BTFeaturePermission.Actions.Read, this.Context))
            {
                var filter = new IntArrayINFilter(CoreStrings.Tarification, c_MatterPriceModeKey, IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode)
                {
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup,
                    AsAlias = MatterReportAttributes.PricingMode
                };

                if (loadItems)
                {
                    // The pricing mode items come from the localized string list. Each item's
                    // SystemId is what the filter matches against, and Value is the label shown.
                    var resourceList = LocalizableStringManager.Instance.GetStringList("matter_pricing_mode", this.Context);

                    // The empty item with id -1 is added even when the string list is null.
                    filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
                    if (resourceList != null)
                    {
                        foreach (var item in resourceList)
                        {
                            filter.Add(new FilterItem(item.SystemId, item.Value));
                        }
                    }
                }

                return filter;
            }
            return null;
        }

        /// <summary>
        /// Crée le filtre sur les structures des dossiers
        /// </summary>
        /// <param name="loadItems">Vrai pour charger tous les items du filtre, faux sinon</param>
        /// <returns>Filtre sur les structures des dossiers</returns>
        public IntArrayINFilter CreateStatusFilter(bool loadItems = true)
        {
            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterStateProperty, (int)BTFeaturePermission.Actions.Read, this.Context))
            {
                var filter = new IntArrayINFilter(CoreStrings.TxtStatus, c_MatterStateKey, IndexedDataEntity.Matter, IndexedMatterAttributes.MatterState)
                {
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup,
                    AsAlias = MatterReportAttributes.MatterState
                };

                if (loadItems)
                    PopulateSystemClassDefFilter(filter, ClassificationSystemIds.MatterStatus, this.Context, false);

                return filter;
            }
            return null;
        }   

        /// <summary>
        /// Crée le filtre des responsables des dossiers
        /// </summary>
        /// <param name="loadItems">Vrai pour charger tous les items du filtre, faux sinon</param>
        /// <returns>Filtre sur les responsables</returns>
        public IntArrayINFilter CreateResponsibleFilter(bool loadItems = true)
        {
            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterResponsibleProperty, (int)BTFeaturePermission.Actions.Read, this.Context))
            {
                var filter = new IntArrayINFilter(CoreStrings.Responsible, c_ResponsibleKey, IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId)
                {
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup,
                    AsAlias = MatterReportAttributes.ResponsibleId
                };

                if (loadItems)
                {
                    var employeeCol = new EmployeeCollection(this.Context);
                    // Responsible candidates are limited to the actors linked to employees. When
                    // the employee query fails or returns no rows, the filter keeps no items.
                    if (employeeCol.Query(StandardAttributes.Id, EmployeeAttributes.ActorId) == (int)Status.Success && employeeCol.Count > 0)
                    {
                        var actorCol = new ActorCollection(this.Context);
                        // Items are sorted by actor full name, so they are added in that order.
                        actorCol.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.FullName);

                        // IMPORTANT : read query all rows as a public data (no permission filtering)
                        if (actorCol.Query(new System.Enum[] { StandardAttributes.Id, MoralActorAttributes.Name, PhysicalActorAttributes.FirstName, PhysicalActorAttributes.LastName, ActorAttributes.Type },
                            new Criterion(BusinessEntity.Actor, StandardAttributes.Id, employeeCol.Select((x) => x.ActorId).ToArray())) == (int)Status.Success)
                        {
                            foreach (var item in actorCol)
                            {
                                filter.Add(new FilterItem(item.Id, item.DisplayName));
                            }
                        }
                    }
                }

                return filter;
            }
            return null;
        }

        /// <summary>
        /// Crée le filtre de classification
        /// </summary>
        /// <param name="loadItems">Vrai pour charger tous les items du filtre, faux sinon</param>
        /// <returns>Filtre sur la classification</returns>
        public ClassificationFilter CreateClassificationFilter(string key, bool loadItems = true)
        {
            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterClassificationsProperty, (int)BTFeaturePermission.Actions.Read, this.Context))
            {
                // The same prefix is passed for both prefix arguments, and the matter class ids
                // restrict which classifications apply.
                return CreateClassifFilter(key, IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationItemIds, IndexedMatterAttributes.ClassificationDefIds, this.Context,
                    loadItems, MatterReportAttributes.ClassificationItemIds, MatterReportAttributes.ClassificationDefIds, null, true, m_ObjectClassIds, c_ClassificationFilterPrefix, c_ClassificationFilterPrefix);
            }
            return null;
        }

        /// <summary>
        /// Crée le filtre des collaborateurs des dossiers 
        /// </summary>
        /// <param name="loadItems">Vrai pour charger tous les items du filtre, faux sinon</param>
        /// <returns>Filtre sur les collaborateurs</returns>
        public IntArrayOVERLAPFilter CreateAssigneeFilter(bool loadItems = true)
        {
            // The assignee filter needs two permissions: one for assignees being enabled and one
            // for reading them.
            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterAssigneeProperty, (int)BTFeaturePermission.Actions.Read, this.Context) &&
                PermissionManager.Instance.HasAccess(FeatureIds.MatterAssigneeProperty, (int)BTFeaturePermission.Actions.Read, this.Context))
            {
                var filter = new IntArrayOVERLAPFilter(CoreStrings.MatterAssignee, c_AssigneesKey, IndexedDataEntity.Matter, IndexedMatterAttributes.AssigneeIds)
                {
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup,
                    AsAlias = MatterReportAttributes.AssigneeIds
                };

                if (loadItems)
                {
                    var employeeCol = new EmployeeCollection(this.Context);
                    // The candidate list is built the same way as for responsibles: the actors of
                    // all employees, sorted by full name.
                    if (employeeCol.Query(StandardAttributes.Id, EmployeeAttributes.ActorId) == (int)Status.Success && employeeCol.Count > 0)
                    {
                        var actorCol = new ActorCollection(this.Context);
                        actorCol.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.FullName);

                        // IMPORTANT : read query all rows as a public data (no permission filtering)
                        if (actorCol.Query(new System.Enum[] { StandardAttributes.Id, MoralActorAttributes.Name, PhysicalActorAttributes.FirstName, PhysicalActorAttributes.LastName, ActorAttributes.Type },
                            new Criterion(BusinessEntity.Actor, StandardAttributes.Id, employeeCol.Select((x) => x.ActorId).ToArray())) == (int)Status.Success)
                        {
                            foreach (var item in actorCol)
                            {
                                filter.Add(new FilterItem(item.Id, item.DisplayName));
                            }
                        }
                    }
                }

                return filter;
            }
            return null;
        }

        /// <summary>
        /// Crée le filtre sur le bureau d'information des personnes morales
        /// /!\/!\ Ce filtre est crée seulement si il y a plusieurs bureaux d'information
        /// </summary>
        /// <param name="loadItems">Vrai pour charger tous les items du filtre, faux sinon</param>
        /// <returns>Filtre sur le code et libellé des bureaux d'information</returns>
        public IntArrayINFilter CreateInfoBureauFilter(bool loadItems = true)
        {
            // When there is only one information bureau this filter is not created, even if the
            // user has the permission.
            if (BTInfoBureau.IsMultiBureau(this.Context) && PermissionManager.Instance.HasAccess(FeatureIds.MatterOfficeProperty, (int)BTFeaturePermission.Actions.Read, this.Context))
            {
                var filter = new IntArrayINFilter(CoreStrings.BureauTitle, c_InfoBureauKey, IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId)
                {
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup,
                    AsAlias= MatterReportAttributes.InfoBureauId
                };

                if (loadItems)
                {
                    var infoBureauCollection = new InfoBureauCollection(this.Context);
                    // The status returned by this query is not checked. On failure the collection
                    // simply adds no items.
                    infoBureauCollection.Query(StandardAttributes.Id, InfoBureauAttributes.Identifiant);
                    foreach (var item in infoBureauCollection)
                    {
                        filter.Add(new FilterItem(item.Id, item.Identifiant));
                    }
                }

                return filter;
            }
            return null;
        }

        /// <summary>
        /// Crée le filtre pour la qualification des dossiers ou non 
        /// </summary>
        /// <param name="loadItems">Vrai pour charger tous les items du filtre, faux sinon</param>
        /// <returns>Filtre sur qualification du dossier</returns>
        public BooleanArrayINFilter CreateChinaWallFilter(bool loadItems = true)
        {
            // loadItems is ignored, because the two fixed items are always added.
            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterChinaWallProperty, (int)BTFeaturePermission.Actions.Read, this.Context))
            {
                var filter = new BooleanArrayINFilter(CoreStrings.MatterChinaWall, c_ChinaWallKey, IndexedDataEntity.Matter, IndexedMatterAttributes.IsRestricted)
                {
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup,
                    AsAlias = MatterReportAttributes.IsRestricted
                };

                // The item ids 0 and 1 here, and 0 and 1 in the conflict filter below, are the
                // values that the boolean filter compares against. They must stay aligned with
                // that filter's mapping.
                filter.Add(new FilterItem(0, CoreStrings.TxtYes));
                filter.Add(new FilterItem(1, CoreStrings.TxtNo));

                return filter;
            }
            return null;
        }

        /// <summary>
        /// Crée le filtre booléen pour savoir si un dossier a des conflit d'intérêt au moins
        /// </summary>
        /// <param name="loadItems">Vrai pour charger tous les items du filtre, faux sinon</param>
        /// <returns>Filtre booléen sur la colonne "Conflits d'intérêts"</returns>
        public BooleanArrayINFilter CreateHasConflictFilter(bool loadItems = true)
        {
            // The filter is offered only once the business schema at version "1.2" has been
            // created, since the expression refers to the conflict status table.
            if (PermissionManager.Instance.HasAccess(FeatureIds.ConflictOfInterest, (int)BTFeaturePermission.Actions.Read, this.Context)
                && this.Context.Storage.IsSchemaCreated(DABusinessSchema2_1_0.c_name, "1.2"))
            {
                // The data-access instance supplies the table and column names of the report
                // query, so the expressions below refer to the same qualified names as the main
                // query.
                var indexedMtrDA = new MatterReport(this.Context).GetDAInstance() as DAMatterReport;
                // The entity is null because the value is not a stored column. It is computed per
                // row from AttributeLitteral.
                var filter = new BooleanArrayINFilter(CoreStrings.ConflictStatusTypeDenied, c_HasConflictKey, null, MatterReportAttributes.HasConflict)
                {
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup,
                    AsAlias = MatterReportAttributes.HasConflict,
                    AttributeLitteral = new Litteral("(SELECT EXISTS ("+
                                                     "SELECT 1 " +
                                                     " FROM " + indexedMtrDA.TableName(BusinessEntity2.ConflictStatus) +
                                                     " WHERE " + indexedMtrDA.Column(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.State, true) + " = " + Convert.ToInt32(ConflictStatusState.ConflictDetected) +
                                                     " AND " + indexedMtrDA.Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + indexedMtrDA.Column(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.MatterId, true) +
                                                     " AND NOT " + indexedMtrDA.Column(BusinessEntity2.ConflictStatus, TrackingAttributes.Deleted, true) +
                                                     " LIMIT 1 ))")
                };
                
                filter.Add(new FilterItem(0, CoreStrings.TxtYes));
                filter.Add(new FilterItem(1, CoreStrings.TxtNo));

                return filter;
            }
            return null;
        }

        /// <summary>
        /// Crée le filtre qui contient la valeur "Oui", "Oui sans visibilité" et "Non" sur le status d'un conflit
        /// </summary>
        /// <param name="loadItems">Vrai pour charger tous les items du filtre, faux sinon</param>
        /// <returns>Filtre qui contient la valeur "Oui", "Oui sans visibilité" et "Non" sur le status d'un conflit</returns>
        public IntArrayINFilter CreateHasConflictToValidateFilter(bool loadItems = true)
        {
            // This uses the same permission and schema check as the boolean conflict filter,
            // because both expressions read the conflict status table.
            if (PermissionManager.Instance.HasAccess(FeatureIds.ConflictOfInterest, (int)BTFeaturePermission.Actions.Read, this.Context)
                && this.Context.Storage.IsSchemaCreated(DABusinessSchema2_1_0.c_name, "1.2"))
            {
                var indexedMtrDA = new MatterReport(this.Context).GetDAInstance() as DAMatterReport;
                var filter = new IntArrayINFilter(CoreStrings.HasConflictToValidateFilter, c_HasConflictToValidate, null, MatterReportAttributes.HasConflictToValidate)
                {
                    GroupKey = c_MatterFilterGroup,
                    GroupName = CoreStrings.MatterFilterGroup,
                    AsAlias = MatterReportAttributes.HasConflictToValidate, 
                    AttributeLitteral = new Litteral("(SELECT id FROM (" +
                                                     " (SELECT 1 AS id" +
                                                     "  FROM " + indexedMtrDA.TableName(BusinessEntity2.ConflictStatus) +
                                                     "  WHERE coalesce(" + indexedMtrDA.Column(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.State, true) + ",0) = " + Convert.ToInt32(ConflictStatusState.ConflictPending) +
                                                     "  AND " + indexedMtrDA.Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + indexedMtrDA.Column(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.MatterId, true) +
                                                     "  AND NOT " + indexedMtrDA.Column(BusinessEntity2.ConflictStatus, TrackingAttributes.Deleted, true) +
                                                     "  LIMIT 1 )" +
                                                     " UNION " +
                                                     " (SELECT 2 AS id " +
                                                     "  FROM " + indexedMtrDA.TableName(BusinessEntity2.ConflictStatus) +
                                                     "  WHERE coalesce(" + indexedMtrDA.Column(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.State, true) + ",0) = " + Convert.ToInt32(ConflictStatusState.ConflictUnknown) +
                                                     "  AND " + indexedMtrDA.Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + indexedMtrDA.Column(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.MatterId, true) +
                                                     "  AND NOT " + indexedMtrDA.Column(BusinessEntity2.ConflictStatus, TrackingAttributes.Deleted, true) +
                                                     "  LIMIT 1 )" +
                                                     " UNION " +
                                                     " (SELECT 3 AS id " +
                                                     "  FROM " + indexedMtrDA.TableName(BusinessEntity2.ConflictStatus) +
                                                     "  WHERE ( coalesce(" + indexedMtrDA.Column(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.State, true) + ",0) != " + Convert.ToInt32(ConflictStatusState.ConflictPending) +
                                                     "          AND coalesce(" + indexedMtrDA.Column(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.State, true) + ",0) != " + Convert.ToInt32(ConflictStatusState.ConflictUnknown) +
                                                     "          AND " + indexedMtrDA.Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + indexedMtrDA.Column(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.MatterId, true) +
                                                     "          AND NOT " + indexedMtrDA.Column(BusinessEntity2.ConflictStatus, TrackingAttributes.Deleted, true) + " ) " +
                                                     " OR ( NOT EXISTS ( SELECT id" +
                                                     "                   FROM " + indexedMtrDA.TableName(BusinessEntity2.ConflictStatus) +
                                                     "                   WHERE " + indexedMtrDA.Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + indexedMtrDA.Column(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.MatterId, true) +
                                                     "                   AND NOT " + indexedMtrDA.Column(BusinessEntity2.ConflictStatus, TrackingAttributes.Deleted, true) + ")) " +
                                                     " LIMIT 1 ) LIMIT 1) as req )")
                };

                // These item ids must stay equal to the literal codes 1, 2 and 3 selected in the
                // expression above, or a selection would match nothing.
                filter.Add(new FilterItem(1, CoreStrings.TxtYes));
                filter.Add(new FilterItem(2, CoreStrings.TxtYesWithoutView));
                filter.Add(new FilterItem(3, CoreStrings.TxtNo));

                return filter;
            }
            return null;
        }

        /// <summary>
        /// Crée les filtres des classifications
        /// </summary>
        /// <param name="loadItems">Vrai pour charger tous les items de chaque filtre, faux sinon</param>
        /// <returns>Liste de tous les filtres de classifications</returns>
        public IEnumerable<ClassificationFilter> GetAllClassificationsFilter(bool loadItems = false)
        {
            // Without classification permission an empty list is returned rather than null, so
            // callers can enumerate the result directly.
            List<ClassificationFilter> filters = new List<ClassificationFilter>();

            if (PermissionManager.Instance.HasAccess(FeatureIds.MatterClassificationsProperty, (int)BTFeaturePermission.Actions.Read, this.Context))
            {
                // One filter is created for each classification that applies to the matter classes
                // in m_ObjectClassIds.
                return BTFilter.CreateAllClassificationFilters(m_ObjectClassIds, IndexedDataEntity.Matter, IndexedMatterAttributes.ClassificationItemIds, IndexedMatterAttributes.ClassificationDefIds, this.Context,
                    loadItems, MatterReportAttributes.ClassificationItemIds, MatterReportAttributes.ClassificationDefIds, null, true);
            }
            return filters;
        }

        #endregion
    }
}
