using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Reads at once the related objects of the items of a collection (one query for all the
    /// items, instead of one for each), and gives each item its own: the LoadRelated, Assign and
    /// Fetch methods of the collections are made of these.
    /// </summary>
    internal static class RelatedObjectsLoader
    {
        /// <summary>
        /// Loads into the collection the objects whose attribute holds one of the ids (and, with a
        /// class attribute, whose class is one of classIds); with attributes, only those are read.
        /// </summary>
        internal static C Load<C, T>(C collection, Enum entity, Enum attribute, IEnumerable<int> ids, IEnumerable<Enum> attributes = null, Enum classAttribute = null, IEnumerable<int> classIds = null)
            where C : BusinessObjectCollection<T>
            where T : BusinessObject
        {
            int[] distinctIds = ids.Where(x => x != 0).Distinct().ToArray();
            if (distinctIds.Length == 0)
                return collection;

            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(entity, attribute, distinctIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            if (classAttribute != null)
                criteria.Add(new Criterion(entity, classAttribute, classIds.Distinct().ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
            if (attributes != null)
                collection.Query(attributes, criteria);
            else
                collection.Load(criteria);
            return collection;
        }

        /// <summary>
        /// Gives each owner the collection of its related objects (those whose owner id is its
        /// id), built already read so that it is not read again.
        /// </summary>
        internal static void Assign<TOwner, T, C>(IEnumerable<TOwner> owners, IEnumerable<T> related, Func<T, int> ownerId, Func<TOwner, C> createCollection, Action<TOwner, C> assign)
            where TOwner : BusinessObject
            where T : BusinessObject
            where C : BusinessObjectCollection<T>
        {
            ILookup<int, T> byOwner = related.ToLookup(ownerId);
            foreach (TOwner owner in owners)
            {
                C collection = createCollection(owner);
                collection.Tracker.Stop();
                foreach (T item in byOwner[owner.Id])
                    collection.Add(item);
                collection.NeedsToBeLoaded = false;
                collection.Tracker.Start();

                owner.Tracker.Pause();
                assign(owner, collection);
                owner.Tracker.Resume();
            }
        }
    }
}
