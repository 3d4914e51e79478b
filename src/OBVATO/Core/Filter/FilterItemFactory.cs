/*
 * Builds filter items for a list of ids of a given object class, reading names or codes from
 * storage. Create picks the loader by comparing the class id with those of Actor and
 * ActivityDefinition, and returns null for any other class. Each loader queries only Id plus a
 * label, restricted to the given ids and sorted by that label.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Filter
{
    public static class FilterItemFactory
    {
        public static IEnumerable<FilterItem> Create(Context context, int objectClassId, IEnumerable<int> ids)
        {
            if (objectClassId == ClassIds.Get(typeof(Actor)))
            {
                return CreateActorFilterItems(context, ids);
            }
            else if (objectClassId == ClassIds.Get(typeof(ActivityDefinition)))
            {
                return CreateActivityDefinitionFilterItems(context, ids);
            }

            // Null rather than an empty sequence tells the caller that the class has no loader.
            return null;
        }

        private static IEnumerable<FilterItem> CreateActorFilterItems(Context context, IEnumerable<int> ids)
        {
            var filterItems = new List<FilterItem>();

            // Null or empty ids return an empty list without running a query.
            if (ids == null || !ids.Any())
                return filterItems;

            IndexedActorCollection collection = new IndexedActorCollection(context, null);
            collection.SortDescriptor.Add(IndexedDataEntity.Actor, IndexedActorAttributes.Name);
            // Ids with no stored actor produce no item, so the result can be shorter than ids.
            collection.Query(
                    new System.Enum[] { StandardAttributes.Id, IndexedActorAttributes.Name },
                    new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In));

            foreach (IndexedActor actor in collection)
            {
                // Every created item starts as matching.
                filterItems.Add(new FilterItem(actor.Id, actor.Name) { HasMatches = true });
            }

            return filterItems;
        }

        private static IEnumerable<FilterItem> CreateActivityDefinitionFilterItems(Context context, IEnumerable<int> ids)
        {
            var filterItems = new List<FilterItem>();

            if (ids == null || !ids.Any())
                return filterItems;

            ActivityDefinitionCollection collection = new ActivityDefinitionCollection(context);
            collection.SortDescriptor.Add(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code);
            // Activity definitions are labelled and sorted by Code, not by a name.
            collection.Query(
                    new System.Enum[] { StandardAttributes.Id, ActivityDefinitionAttributes.Code },
                    new Criterion(EventEntity.ActivityDefinition, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In));

            foreach (ActivityDefinition ad in collection)
            {
                filterItems.Add(new FilterItem(ad.Id, ad.Code) { HasMatches = true });
            }

            return filterItems;
        }
    }
}
