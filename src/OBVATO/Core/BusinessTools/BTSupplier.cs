/*
 * Static helpers for the indexed supplier store, built the same way as the client helpers: a
 * rebuild plus search, position, id, count and filter-sync operations. A rebuild drops the store's
 * indexes, loads every supplier record in id-ordered chunks with its actors and classifications,
 * syncs each into its indexed entry and then recreates the indexes. All queries derive their
 * criteria from BuildCriteria, which matches search words against the supplier's search string and
 * the supplier and attention actor names.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public static class BTSupplier
    {


        /// <summary>
        /// Fix Indexed Objects that are corrupted (SyncRoot == null for instance)
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static Status FixIndexedSuppliers(Context context, IJCProgress progress)
        {
            Status status = Status.Success;

            // If dropping the indexes fails, that status is returned and no supplier is processed;
            // otherwise the final status comes from recreating them.
            status = DeleteSupplierIndexes(context);

            if (status == Status.Success)
            {
                uint nbrLimit = 999; //avoid chunks of 1000 objects that ends up on slower loading (with context.IsAdministrator == false)
                if (progress != null)
                {
                    progress.Reset(CoreStrings.StepAppOptimization);
                    progress.IncrementValue(null, "Mise à jour des fournisseurs indexés..");
                }

                SupplierBOCollection suppliers = new SupplierBOCollection(context);
                long count = suppliers.QueryCount(null);
                if (progress != null)
                {
                    progress.Value = 0;
                    progress.Maximum = count;
                }

                // One iteration more than the number of full chunks: 1500 suppliers give 1500 /
                // 999 = 1, so loads at offsets 0 and 999; zero suppliers still run one empty load.
                int maxIteration = (int)(count / nbrLimit) + 1;
                for (int iteration = 0; iteration < maxIteration; ++iteration)
                {
                    SupplierBOCollection objects = new SupplierBOCollection(context); //"new" here just to reload the objects afterward as IndexedObjectCreator will refuse it otherwise

                    // Ordering by id keeps offset paging consistent, so chunks neither overlap nor
                    // skip records.
                    objects.SortDescriptor.Add(MatterEntity.SupplierBO, StandardAttributes.Id, SortOrder.Ascending);

                    objects.Load((uint)iteration * nbrLimit, nbrLimit);

                    //load all Actors
                    ActorCollection actors = objects.LoadActors();
                    objects.AssignActors(actors);

                    //load all Classifications
                    ClassificationItemLinkCollection links = objects.LoadRelatedClassifications();
                    // Classifications are resolved link, item, definition in turn and then
                    // assigned back from the innermost level out, so each record carries them when
                    // synced.
                    ClassificationItemCollection classifications = links.LoadRelatedClassificationItems();

                    ClassificationDefCollection classificationDefs = classifications.LoadRelatedClassificationDefs();
                    classifications.AssignClassificationDefs(classificationDefs);

                    links.AssignClassificationItems(classifications);
                    objects.AssignClassifications(links);

                    //update the indexed object
                    foreach (SupplierBO obj in objects)
                    {
                        // Updates the stored indexed entry for this id when one exists, otherwise
                        // fills a new one.
                        IndexedSupplier objIndexed = IndexedSupplierCreator.Instance.Create(obj.Id, context) ?? new IndexedSupplier(context);
                        objIndexed.SyncFrom(obj);
                        if (progress != null)
                        {
                            progress.Value += 1;
                        }
                    }
                }

                status = CreateSupplierIndexes(context);

            }

            return status;
        }

        public static Status DeleteSupplierIndexes(Context context)
        {
            DAIndexedSupplier da = new DAIndexedSupplier(context.Storage);

            return da.DeleteIndexes();
        }

        public static Status CreateSupplierIndexes(Context context)
        {
            DAIndexedSupplier da = new DAIndexedSupplier(context.Storage);

            return da.CreateIndexes();
        }

        public static IndexedSupplierCollection SearchSuppliers(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null
                    , System.Enum[] attributes = null, uint limit = 0, uint offset = 0)
        {
            IndexedSupplierCollection suppliers = new IndexedSupplierCollection(context, searchWords);

            Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);

            suppliers.SortDescriptor = sortDescriptor;

            Status status = Status.Success;
            if (attributes != null)
            {
                // Query fetches only the listed attributes, Load fetches whole objects; offset is
                // passed before limit.
                status = suppliers.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = suppliers.Load(criteria, offset, limit);
            }

            if (status != Status.Success)
            {
                // Failure returns null, not an empty collection.
                suppliers = null;
            }

            return suppliers;
        }

        public static int GetSupplierIndex(int id, Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, System.Enum idAttribute = null)
        {
            IndexedSupplierCollection suppliers = new IndexedSupplierCollection(context, searchWords);

            Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);

            suppliers.SortDescriptor = sortDescriptor;
            // Gives the position of the id within results ordered by sortDescriptor and filtered
            // like SearchSuppliers.
            return suppliers.GetIndex(idValue: id, idAttribute: idAttribute, criteria: criteria);
        }

        public static List<int> SearchSupplierIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, System.Enum idAttribute = null)
        {
            IndexedSupplierCollection suppliers = new IndexedSupplierCollection(context, searchWords);

            Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);
                        
            suppliers.SortDescriptor = sortDescriptor;
            return suppliers.GetIds(idAttribute, criteria);

        }

        public static long CountSuppliers(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            IndexedSupplierCollection suppliers = new IndexedSupplierCollection(context, searchWords);
            Criteria criteria = BuildCriteria(searchWords, filters, additionalCritria);

            // A null criteria here means no restriction was requested.
            return suppliers.QueryCount(criteria);
        }

        public static IndexedSupplierFilters CreateFilters(Context context)
        {
            IndexedSupplierFilters filters = new IndexedSupplierFilters(context);
            filters.Initialize(loadItems: true);
            return filters;
        }

        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            //required read permission to show the filters
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(IndexedSupplier), BTFeaturePermission.Actions.Read, context))
            {
                // Only runs with read access to indexed suppliers; filters are updated in place.
                DataAccessBase indexedDa = new DAIndexedSupplier(context.Storage);
                Criteria criteriaOnly = BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria); //when syncWithSearchWordsOnly = true, we sync the filters with criteria from search words only ignoring filters (by: Actor, ClientMatter returned on the current page). This prevents a cycle where the "selected filters" causes the displayed filter values to be messed up. To ensure the filters are in synch with the request, always load.

                BTFilter.SyncFilters(typeof(IndexedSupplier), indexedDa, criteriaOnly, filters, context);
            }
        }

        public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria criteria = new Criteria();

            if (searchWords != null)
            {
                // Each non-blank word forms an Or group over the supplier search string and the
                // supplier and attention actor names. The groups are ANDed, so every word must
                // match at least one of them.
                foreach (string x in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    //search at the beginning
                    Criteria innerCriteria = new Criteria();
                    innerCriteria.Add(new Criterion(IndexedDataEntity.Supplier, StandardIndexedAttributes.SearchString, x, Criterion.Operators.Similar), Criteria.LogicalOperartors.And);
                    innerCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, x, Criterion.Operators.Like, "supplier_actor"), Criteria.LogicalOperartors.Or);
                    innerCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, x, Criterion.Operators.Like, "attention_actor"), Criteria.LogicalOperartors.Or);
                    criteria.Add(innerCriteria, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            // Null rather than an empty Criteria when no word, filter or extra criteria was given.
            return criteria.IsEmpty ? null : criteria;
        }

        /// <summary>
        /// Add filter for authorized supplier
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static ICriteria AppendSupplierActorRestrictionCriteria(Context context)
        {
            StorageAttributesMapper attributesMappingActor = context.Storage.GetAttributesMapping(IndexedDataEntity.Actor);

            // Uses the supplier_actor alias, matching the one in BuildCriteria, with column names
            // taken from the storage's actor mapping.
            return Singleton<PermissionManager>.Instance.AppendAuthorizedActor(new Criteria(), "supplier_actor." + attributesMappingActor.Get(StandardAttributes.Id), "supplier_actor." + attributesMappingActor.Get(IndexedActorAttributes.IsRestricted), context);
        }

    }
}
