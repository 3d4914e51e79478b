/*
 * Builds the set of filters shown on a conflict report: three matter date ranges and four value
 * lists for relation, associate, entity and role. Initialize adds every filter from GetAllFilters
 * before base initialization runs, and CreateFilter rebuilds a single filter from its key
 * constant, handing unknown keys to the base class. When loadItems is true, the associate, entity
 * and role lists are filled by querying conflict data through Context. Saved layout settings are
 * read from the user schema through UserContext. SearchNames, ActorId, EntityId and the exclusion
 * arrays narrow which associates are offered, and they decide which search path SyncFilters takes.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Conflict;
using OBVATO.Core.Conflict.BusinessTools;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.Conflict.Filter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public class ConflictReportFilters : FilterCollection
    {
        /// <summary>
        /// Keys that CreateFilter switches on; each one is also passed to the matching filter's
        /// constructor, so a filter's key and its rebuild key are the same string.
        /// </summary>
        public const string c_StartEndTimeMatterKey = "start_end_time_matter";
        public const string c_StartTimeMatterKey = "start_time_matter";
        public const string c_EndTimeMatterKey = "end_time_matter";
        public const string c_Relations = "relation";
        public const string c_Associate = "associate";
        public const string c_Entities = "entities";
        public const string c_Roles = "roles";

        /// <summary>
        /// The filters query through conflictContext, which becomes the base Context; userContext
        /// is kept only for reading user settings in GetFilterSetting.
        /// </summary>
        public ConflictReportFilters(Context conflictContext, Context userContext) : base(conflictContext)
        {
            UserContext = userContext;            
        }

        public IEnumerable<string> SearchNames { get; set; }

        public int ActorId { get; set; }
        public int EntityId { get; set; }
        /// <summary>
        /// Matter and client ids passed to the conflict report and the search so those records are
        /// left out.
        /// </summary>
        public int[] ExcludeMatterIds { get; set; }
        public int[] ExcludeClientIds { get; set; }
        // Le contexte de l'utilisateur permet de récupérer les paramètres de l'utilisateur depuis le schéma user (utilisé pour les filtres)
        public Context UserContext { get; set; }

        /// <summary>
        /// Defaults are added before base.Initialize so the base sees them already in the
        /// collection; GetDefaultFilters returns the full list, so all seven filters are added.
        /// </summary>
        public override void Initialize(bool loadItems = true)
        {
            IEnumerable<IFilter> defaultFilters = GetDefaultFilters(loadItems);
            if (defaultFilters != null && defaultFilters.Any())
            {
                AddRange(defaultFilters);
            }
            base.Initialize(loadItems);
        }

        /// <summary>
        /// Keys not matched by the switch fall through to the base implementation.
        /// </summary>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {   
                case c_StartEndTimeMatterKey:
                    return AddMatterActiveDateRange();
                case c_StartTimeMatterKey:
                    return AddMatterStartDateRange();
                case c_EndTimeMatterKey:
                    return AddMatterEndDateRange();
                case c_Relations:
                    return AddRelationFilter(loadItems);
                case c_Associate:
                    return AddAssocieeFilter(loadItems);
                case c_Entities:
                    return AddEntityFilter(loadItems);
                case c_Roles:
                    return AddRoleFilter(loadItems);
                default:
                    break;
            }
            return base.CreateFilter(key, loadItems);
        }

        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }

        /// <summary>
        /// Each builder returns a new filter object, so every call produces independent instances.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            List<IFilter> filters = new List<IFilter>();
            filters.AddIfNotNull(AddMatterActiveDateRange());
            filters.AddIfNotNull(AddMatterStartDateRange());
            filters.AddIfNotNull(AddMatterEndDateRange());
            filters.AddIfNotNull(AddRelationFilter(loadItems));
            filters.AddIfNotNull(AddAssocieeFilter(loadItems));
            filters.AddIfNotNull(AddEntityFilter(loadItems));
            filters.AddIfNotNull(AddRoleFilter(loadItems));

            return filters;
        }

        /// <summary>
        /// Picks one of three search paths: no SearchNames with a nonzero ActorId syncs by actor;
        /// no names and no actor searches by searchWords and the exclusions only; otherwise the
        /// given names are searched. The base sync then runs in every case.
        /// </summary>
        public void SyncFilters(Context context, string conflictRegistrationKey, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            if (SearchNames == null || !SearchNames.Any())
            {
                if (ActorId != 0)
                {
                    BTConflictSearch.SyncFiltersByActorId(context, ActorId, conflictRegistrationKey, searchWords, this, additionalCriteria, syncWithSearchWordsOnly: true);
                }
                else
                {
                    // Cas où on cherche sans nommer qui cherche
                    BTConflictSearch.SyncFilters(context, searchWords, this, SearchNames?.ToArray(), additionalCriteria, true, conflictRegistrationKey, ExcludeMatterIds, ExcludeClientIds);
                }
            }
            else
            {
                BTConflictSearch.SyncFilters(context, searchWords, this, SearchNames.ToArray(), additionalCriteria, true, conflictRegistrationKey, ExcludeMatterIds, ExcludeClientIds);
            }
            base.SyncFilters(context, searchWords, additionalCriteria, syncWithSearchWordsOnly);
        }

        public override FilterCollectionSettings GetFilterSetting()
        {
            string filterKey = GetFiltersKey();
            UISettingsList uiSettings = null;
            // Settings are looked up under this collection's filter key, in the user schema when
            // UserContext is set and otherwise in the conflict context.
            UserSettings settings = BTUserSettings.GetByKey(filterKey, UserContext ?? Context, false);
            if (settings != null && !string.IsNullOrWhiteSpace(settings.Value))
            {
                // The custom converter is needed to turn the stored JSON into a UISettingsList.
                uiSettings = JsonConvert.DeserializeObject<UISettingsList>(settings.Value, new JsonUISettingsConverter());
            }
            else
            {
                // With no stored value an empty list is used, so the Get call below still runs on
                // a list.
                uiSettings = new UISettingsList();
            }
            return uiSettings.Get<FilterCollectionSettings>("FilterCollectionSettings");
        }

        private MultiDateRangeFilter AddMatterActiveDateRange()
        {
            // One filter spans two attributes, OpenedOn and ClosedOn, to cover the period a matter
            // was active.
            return new MultiDateRangeFilter(CoreStrings.MatterActiveDateRange, ConflictReportFilters.c_StartEndTimeMatterKey, null, ConflictReportAttributes.OpenedOn, ConflictReportAttributes.ClosedOn);
        }

        private DateRangeFilter AddMatterStartDateRange()
        {
            DateRangeFilter dateRangeFilter = new DateRangeFilter(CoreStrings.OpenedAtFilter, ConflictReportFilters.c_StartTimeMatterKey, null, ConflictReportAttributes.OpenedOn); 
            return dateRangeFilter;
        }

        private DateRangeFilter AddMatterEndDateRange()
        {
            DateRangeFilter dateRangeFilter = new DateRangeFilter(CoreStrings.ClosedAtFilter, ConflictReportFilters.c_EndTimeMatterKey, null, ConflictReportAttributes.ClosedOn);
            return dateRangeFilter;
        }

        private IntArrayINFilter AddRelationFilter(bool loadItems)
        {
            IntArrayINFilter relationFilter = new IntArrayINFilter(ConflictStrings.Relation, ConflictReportFilters.c_Relations, null, ConflictReportAttributes.RelationId, true);
            // Relation choices are fixed rather than queried: -1 for the empty entry, 0 for
            // client, 1 for adverse party.
            if (loadItems)
            {
                relationFilter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
                relationFilter.Add(new FilterItem(0, ConflictStrings.ClientLabel, false));
                relationFilter.Add(new FilterItem(1, ConflictStrings.AdversePartyLabel, false));
            }
            return relationFilter;
        }

        private IntArrayINTreeViewFilter AddAssocieeFilter(bool loadItems)
        {
            IntArrayINTreeViewFilter entityFilter = new IntArrayINTreeViewFilter(ConflictStrings.Associate, ConflictReportFilters.c_Associate, null, ConflictReportAttributes.AssociateId, true);
            // The empty entry is added even when loadItems is false, so the filter always offers
            // it; its id int.MinValue sits apart from actor ids and from the negative group-node
            // ids.
            entityFilter.Add(new TreeViewEmptyFilterItem(int.MinValue, CoreStrings.EmptyFilterItemName), null);
            if (loadItems)
            {
                // The set drops an associate id that shows up on several report rows, clients or
                // matters.
                HashSet<int> ids = new HashSet<int>();
                // Associates come from the conflict report when names are searched, or when both
                // an actor and an entity are set; otherwise every associate linked to a client or
                // matter is offered.
                if ((SearchNames != null && SearchNames.Any()) || (ActorId != 0 && EntityId != 0))
                {
                    ConflictReport conflictReport;
                    if (SearchNames != null && SearchNames.Any())
                    {
                        conflictReport = new ConflictReport(Context, SearchNames, EntityId, ExcludeMatterIds, ExcludeClientIds);
                    }
                    else
                    {
                        conflictReport = new ConflictReport(Context, ActorId, EntityId, ExcludeMatterIds, ExcludeClientIds);
                    }
                    ids.AddRange(conflictReport.GetIds(null, ConflictReportAttributes.AssociateId));
                }
                else
                {
                    ConflictClientCollection clients = new ConflictClientCollection(Context);
                    // Non-null client ErcId and matter ErdId values are gathered and later looked
                    // up as actor ids.
                    ids.AddRange(clients.GetIds(ConflictClientAttributes.ErcId, new Criterion(ConflictEntities.Client, ConflictClientAttributes.ErcId, null, Criterion.Operators.IsNotNull)));

                    ConflictMatterCollection matters = new ConflictMatterCollection(Context);
                    ids.AddRange(matters.GetIds(ConflictMatterAttributes.ErdId, new Criterion(ConflictEntities.Matter, ConflictMatterAttributes.ErdId, null, Criterion.Operators.IsNotNull)));
                }

                if (ids != null && ids.Count > 0)
                {
                    ConflictActorCollection actors = new ConflictActorCollection(Context);
                    // Only Id, Name and EntityId are loaded, which is all the tree items and the
                    // per-entity grouping need.
                    actors.Query(new Enum[] { StandardAttributes.Id, ConflictActorAttributes.Name, ConflictActorAttributes.EntityId }, new Criterion(ConflictEntities.Actor, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In));

                    ConflictEntityCollection entities = new ConflictEntityCollection(Context);
                    // Entities are sorted by name so the group nodes appear in alphabetical order.
                    entities.SortDescriptor.Add(ConflictEntities.Entity, ConflictEntityAttributes.Name, SortOrder.Ascending);
                    if (entities.Load() == Status.OK)
                    {
                        // With several entities, each gets an unselectable group node whose id is
                        // the negated entity id (entity 7 becomes -7) so it stays apart from actor
                        // ids. With one entity its actors go straight to the root, and with none
                        // only the empty entry remains.
                        if (entities.Count() > 1)
                        {
                            // Plusieurs entité, créer un noeud pour chaque
                            foreach (ConflictEntity entity in entities)
                            {
                                TreeViewFilterItem entityTree = new TreeViewFilterItem(-entity.Id, entity.Name) { Unselectable = true };
                                entityFilter.Add(entityTree, null);
                                // An actor whose EntityId matches none of the loaded entities is
                                // placed under no group.
                                AddAssocieeFilterItem(entityFilter, entity, entityTree, actors.Where(x => x.EntityId == entity.Id));
                            }
                        }
                        else if (entities.Count() == 1)
                        {
                            AddAssocieeFilterItem(entityFilter, entities.First(), null, actors);
                        }
                    }
                }
            }
            return entityFilter;
        }

        /// <summary>
        /// Adds each actor as a child of parent, or at the root when parent is null, ordered by
        /// name.
        /// </summary>
        private void AddAssocieeFilterItem(IntArrayINTreeViewFilter associeeFilter, ConflictEntity entity, TreeViewFilterItem parent, IEnumerable<ConflictActor> actors)
        {
            foreach (ConflictActor actor in actors.OrderBy(x=> x.Name))
            {
                TreeViewFilterItem actorItem = new TreeViewFilterItem(actor.Id, actor.Name);
                associeeFilter.Add(actorItem, parent);
            }
        }

        private IntArrayINFilter AddEntityFilter(bool loadItems)
        {
            IntArrayINFilter entityFilter = new IntArrayINFilter(ConflictStrings.Entity, ConflictReportFilters.c_Entities, null, ConflictReportAttributes.EntityId, true);
            if (loadItems)
            {
                ConflictEntityCollection entities = new ConflictEntityCollection(Context);
                // Only Id and Name are queried, since those are all a flat list item needs.
                Status status = entities.Query(new Enum[] { StandardAttributes.Id, ConflictEntityAttributes.Name });
                // The empty entry with id -1 is added whenever items are loaded, even if the query
                // fails.
                entityFilter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
                if (status == Status.OK && entities.Count > 0)
                {
                    foreach (var entity in entities)
                    {
                        entityFilter.Add(new FilterItem(entity.Id, entity.Name));
                    }
                }
            }
            return entityFilter;
        }

        private ConflictRoleFilter AddRoleFilter(bool loadItems)
        {
            ConflictRoleFilter entityFilter = new ConflictRoleFilter(ConflictStrings.RoleFilter, ConflictReportFilters.c_Roles, null, ConflictReportAttributes.RoleId, true);
            entityFilter.Add(new TreeViewEmptyFilterItem(int.MinValue, CoreStrings.EmptyFilterItemName), null);
            if (loadItems)
            {
                ConflictEntityCollection entities = new ConflictEntityCollection(Context);
                entities.SortDescriptor.Add(ConflictEntities.Entity, ConflictEntityAttributes.Name, SortOrder.Ascending);
                if (entities.Load() == Status.OK)
                {
                    // Same grouping as the associate filter: one unselectable node with id
                    // -entity.Id per entity when there are several, and roles at the root when
                    // there is only one.
                    if (entities.Count() > 1)
                    {
                        foreach (ConflictEntity entity in entities)
                        {
                            TreeViewFilterItem entityTree = new TreeViewFilterItem(-entity.Id, entity.Name) { Unselectable = true };
                            entityFilter.Add(entityTree, null);
                            AddRoleFilterItem(entityFilter, entity, entityTree);
                        }
                    }
                    else if (entities.Count() == 1)
                    {
                        AddRoleFilterItem(entityFilter, entities.First(), null);
                    }
                }
            }
            return entityFilter;
        }
        
        private void AddRoleFilterItem(ConflictRoleFilter entityFilter, ConflictEntity entity, TreeViewFilterItem parent)
        {
            ConflictRelationCollection roles = new ConflictRelationCollection(Context);
            // A failed or empty load of this entity's relations adds nothing, leaving its group
            // node without children.
            if (roles.Load(new Criterion(ConflictEntities.Relation, ConflictRelationAttributes.EntityId, entity.Id)) == Status.OK && roles.Count > 0)
            {
                // Roles are sorted and labeled by their description in the context culture's
                // two-letter language, for example "fr" under a French culture.
                foreach (ConflictRelation role in roles.OrderBy(x => x.Description[Context.Culture.TwoLetterISOLanguageName]))
                {
                    TreeViewFilterItem roleItem = new TreeViewFilterItem(role.Id, role.Description[Context.Culture.TwoLetterISOLanguageName], false);
                    entityFilter.Add(roleItem, parent);
                }
            }
        }
    }
}
