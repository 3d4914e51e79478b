/*
 * Builds the filters for the conflict person report and loads their settings. There are two
 * filters, one on entity and one on type, and each can be built with or without its selectable
 * items. Initialize adds both, because the default set is the full set, and then runs the base
 * initialization. CreateFilter returns the same two filters by key and passes any other key to the
 * base. SyncFilters sends the report's search parameters to BTConflictPersonSearch before the base
 * sync. GetFilterSetting reads stored JSON from the user's context.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Conflict;
using OBVATO.Core.Conflict.BusinessTools;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using Newtonsoft.Json;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public class ConflictPersonReportFilters : FilterCollection
    {
        /// <summary>
        /// These keys are the ones CreateFilter recognises, and the two Add methods register the
        /// filters under the same keys.
        /// </summary>
        public const string c_Entities = "entities";
        public const string c_Type = "type";

        /// <summary>
        /// The conflict context goes to the base and becomes Context, which the entity query and
        /// the settings fallback use. The user context is kept only for the settings lookup.
        /// </summary>
        public ConflictPersonReportFilters(Context conflictContext, Context userContext) : base(conflictContext)
        {
            UserContext = userContext;
        }

        public IEnumerable<string> SearchNames { get; set; }
        public int ActorId { get; set; }
        public int EntityId { get; set; }
        public int[] ExcludeMatterIds { get; set; }
        public int[] ExcludeClientIds { get; set; }
        public int[] ConflictActorIds { get; set; }
        public Context UserContext { get; set; }

        public override void Initialize(bool loadItems = true)
        {
            var defaultFilters = GetDefaultFilters(loadItems);

            // A null or empty default set adds nothing, but the base initialization still runs.
            if (defaultFilters != null && defaultFilters.Any())
            {
                AddRange(defaultFilters);
            }
            base.Initialize(loadItems);
        }

        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                case c_Entities:
                    return AddEntityFilter(loadItems);

                case c_Type:
                    return AddTypeFilter(loadItems);

                default:
                    return base.CreateFilter(key, loadItems);
            }
        }

        /// <summary>
        /// The defaults are the full set, so Initialize always adds both the entity and the type
        /// filter.
        /// </summary>
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }

        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var filters = new List<IFilter>();

            // Both helpers shown here always return a filter, so each call adds one item.
            filters.AddIfNotNull(AddEntityFilter(loadItems));
            filters.AddIfNotNull(AddTypeFilter(loadItems));

            return filters;
        }

        public void SyncFilters(Context context, string conflictRegistrationKey, int actorId, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // A null SearchNames is passed on as null. This helper always gets true at that
            // position, and syncWithSearchWordsOnly reaches only the base call.
            BTConflictPersonSearch.SyncFilters(context, searchWords, this, actorId, SearchNames?.ToArray(), additionalCriteria, true, conflictRegistrationKey, ExcludeMatterIds, ExcludeClientIds, ConflictActorIds);
            base.SyncFilters(context, searchWords, additionalCriteria, syncWithSearchWordsOnly);
        }

        public override FilterCollectionSettings GetFilterSetting()
        {
            string filterSettingsKey = GetFiltersKey();
            UISettingsList uiList = null;
            // Falls back to the conflict context when no user context was given.
            UserSettings us = BTUserSettings.GetByKey(filterSettingsKey, UserContext ?? Context, false);

            // A missing or blank stored value leads to a new, empty settings list.
            if (us != null && !string.IsNullOrWhiteSpace(us.Value))
            {
                uiList = JsonConvert.DeserializeObject<UISettingsList>(us.Value, new JsonUISettingsConverter());
            }
            else
            {
                uiList = new UISettingsList();
            }

            // The settings entry is looked up by the type's own name.
            return uiList.Get<FilterCollectionSettings>(nameof(FilterCollectionSettings));
        }

        private IntArrayINFilter AddEntityFilter(bool loadItems)
        {
            var filter = new IntArrayINFilter(ConflictStrings.Entity, c_Entities, null, ConflictPersonReportAttributes.EntityId, true, null);

            if (loadItems)
            {
                var allEntities = new ConflictEntityCollection(Context);
                Status s = allEntities.Query(new Enum[] { StandardAttributes.ConflictId, ConflictEntityAttributes.Name }, null, 0, 0);

                // The empty choice with id -1 is added first, even when the entity query fails.
                filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
                // Entities are added only when the query reports Status.NA and returns at least
                // one row. Otherwise the empty choice is the only item.
                if (s == Status.NA && allEntities.Count > 0)
                {
                    foreach (ConflictEntity e in allEntities)
                    {
                        filter.Add(new FilterItem(e.Id, e.Name, false));
                    }
                }
            }

            return filter;
        }

        private StringArrayINFilter AddTypeFilter(bool loadItems)
        {
            // The type filter matches string labels against the Type attribute of the report rows.
            var filter = new StringArrayINFilter("Type", c_Type, null, ConflictPersonReportAttributes.Type, true, null);

            if (loadItems)
            {
                // The items are fixed: caseworker, similar and text labels. They do not depend on
                // stored data.
                filter.Add(new FilterItem(ConflictStrings.CaseworkerLabel, false));
                filter.Add(new FilterItem(ConflictStrings.SimilarLabel, false));
                filter.Add(new FilterItem(ConflictStrings.TextLabel, false));
            }

            return filter;
        }
    }
}
