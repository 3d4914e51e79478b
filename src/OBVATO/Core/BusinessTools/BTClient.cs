/*
 * Static helpers for the indexed client store: rebuilding it from client records, querying and
 * filtering it, and finding or creating the client matter tied to a client actor. A rebuild drops
 * the store's indexes, then loads every client record in id-ordered chunks along with its actors
 * and classifications. It syncs each record into its indexed entry and recreates the indexes at
 * the end. The search, position, id, count and filter-sync methods all build their criteria
 * through BuildCriteria, so they share the same word-matching rules. GetOrCreateClientMatter looks
 * the matter up first and, only when none exists, saves a new one in a cloned writable context,
 * then reloads it in the caller's context.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public static class BTClient
    {
        /// <summary>
        /// Logger cached after the first read of the Log property and shared by all calls in the
        /// class.
        /// </summary>
        private static Logger m_logger;
        /// <summary>
        /// Fix Indexed Objects that are corrupted (SyncRoot == null for instance)
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static Status FixIndexedClients(Context context, IJCProgress progress)
        {
            Status status = Status.Success;

            // Indexes are dropped before the bulk sync and only recreated once every chunk is
            // written; if the drop fails, that status is returned and no record is processed.
            status = DeleteClientIndexes(context);

            if (status == Status.Success)
            {
                uint nbrLimit = 999; //avoid chunks of 1000 objects that ends up on slower loading (with context.IsAdministrator == false)
                if (progress != null)
                {
                    progress.Reset(CoreStrings.StepAppOptimization);
                    progress.IncrementValue(null, "Mise à jour des clients indexés..");
                }

                ClientBOCollection clients = new ClientBOCollection(context);
                // This one total sets both the progress maximum and the number of chunks loaded
                // below.
                long count = clients.QueryCount(null);
                if (progress != null)
                {
                    progress.Value = 0;
                    progress.Maximum = count;
                }

                // One iteration more than the number of full chunks: 2500 clients give 2500 / 999
                // = 2, so three loads at offsets 0, 999 and 1998; with exactly 1998 clients the
                // third load starts at 1998 and is empty, and with zero clients a single empty
                // load runs.
                int maxIteration = (int)(count / nbrLimit) + 1;
                for (int iteration = 0; iteration < maxIteration; ++iteration)
                {
                    ClientBOCollection objects = new ClientBOCollection(context); //"new" here just to reload the objects afterward as IndexedObjectCreator will refuse it otherwise

                    // A fixed id order is what makes offset paging sound, so consecutive chunks
                    // neither overlap nor skip records.
                    objects.SortDescriptor.Add(MatterEntity.ClientBO, StandardAttributes.Id, SortOrder.Ascending);

                    // The offset is computed in uint from the iteration index, e.g. the third
                    // iteration reads from 2 * 999 = 1998.
                    objects.Load((uint)iteration * nbrLimit, nbrLimit);

                    //load all Actors
                    ActorCollection actors = objects.LoadActors();
                    // Actors are fetched for the whole chunk in one call and attached to each
                    // record before syncing.
                    objects.AssignActors(actors);

                    //load all Classifications
                    ClassificationItemLinkCollection links = objects.LoadRelatedClassifications();
                    // Classifications are resolved level by level: links, then their items, then
                    // the items' definitions. Each step needs the previous one loaded, and the
                    // assignments run from the innermost level outwards.
                    ClassificationItemCollection classifications = links.LoadRelatedClassificationItems();

                    ClassificationDefCollection classificationDefs = classifications.LoadRelatedClassificationDefs();
                    classifications.AssignClassificationDefs(classificationDefs);

                    links.AssignClassificationItems(classifications);
                    objects.AssignClassifications(links);

                    //update the indexed object
                    foreach (ClientBO obj in objects)
                    {
                        // Reuses the indexed entry already stored under this id when the creator
                        // returns one, otherwise starts a fresh one; SyncFrom then fills it from
                        // the record.
                        IndexedClient objIndexed = IndexedClientCreator.Instance.Create(obj.Id, context) ?? new IndexedClient(context);
                        objIndexed.SyncFrom(obj);
                        if (progress != null)
                        {
                            progress.Value += 1;
                        }
                    }
                }

                // The result of recreating the indexes becomes the method's result.
                status = CreateClientIndexes(context);

            }

            return status;
        }

        public static Status DeleteClientIndexes(Context context)
        {
            DAIndexedClient da = new DAIndexedClient(context.Storage);

            return da.DeleteIndexes();
        }

        public static Status CreateClientIndexes(Context context)
        {
            DAIndexedClient da = new DAIndexedClient(context.Storage);

            return da.CreateIndexes();
        }

        public static IndexedClientCollection SearchClients(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null
                    , System.Enum[] attributes = null, uint limit = 0, uint offset = 0)
        {
            // Search words go both to the collection and into the criteria.
            IndexedClientCollection clients = new IndexedClientCollection(context, searchWords);

            Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);

            clients.SortDescriptor = sortDescriptor;

            Status status = Status.Success;
            // With attributes given, Query fetches only those columns; otherwise Load fetches
            // whole objects. Offset is passed before limit, the reverse of the parameter order.
            if (attributes != null)
            {
                status = clients.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = clients.Load(criteria, offset, limit);
            }

            if (status != Status.Success)
            {
                // A failed load yields null rather than an empty collection, so callers must test
                // for null.
                clients = null;
            }

            return clients;
        }

        public static int GetClientIndex(int id, Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, System.Enum idAttribute = null)
        {
            IndexedClientCollection clients = new IndexedClientCollection(context, searchWords);

            Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);

            clients.SortDescriptor = sortDescriptor;
            // Returns the position of the given id within the result set ordered by sortDescriptor
            // and filtered by the same criteria SearchClients would use.
            return clients.GetIndex(idValue: id, idAttribute: idAttribute, criteria: criteria);            
        }
        public static List<int> SearchClientIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, System.Enum idAttribute = null)
        {
            IndexedClientCollection clients = new IndexedClientCollection(context, searchWords);

            Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);

            clients.SortDescriptor = sortDescriptor;
            // Returns only the ids of matching clients, in sort order, read from idAttribute.
            return clients.GetIds(idAttribute, criteria);
        }
        public static long CountClients(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            IndexedClientCollection clients = new IndexedClientCollection(context, searchWords);
            Criteria criteria = BuildCriteria(searchWords, filters, additionalCritria);

            // A null criteria from BuildCriteria means no word, filter or extra restriction was
            // given.
            return clients.QueryCount(criteria);
        }

        public static IndexedClientFilters CreateFilters(Context context)
        {
            IndexedClientFilters filters = new IndexedClientFilters(context);
            // Items are loaded so the filters come back populated with selectable values.
            filters.Initialize(loadItems: true);
            return filters;
        }

        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            //required read permission to show the filters
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(IndexedClient), BTFeaturePermission.Actions.Read, context))
            {
                // Without read access to indexed clients the filters are left untouched.
                DataAccessBase indexedDa = new DAIndexedClient(context.Storage);
                Criteria criteriaOnly = BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria); //when syncWithSearchWordsOnly = true, we sync the filters with criteria from search words only ignoring filters (by: Actor, ClientMatter returned on the current page). This prevents a cycle where the "selected filters" causes the displayed filter values to be messed up. To ensure the filters are in synch with the request, always load.

                // Filter values are refreshed in place from the indexed client data matching
                // criteriaOnly.
                BTFilter.SyncFilters(typeof(IndexedClient), indexedDa, criteriaOnly, filters, context);
            }
        }

        public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria criteria = new Criteria();

            if (searchWords != null)
            {
                // Null and blank words are skipped. Each remaining word becomes its own group: a
                // similarity match on the client's search string OR a Like match on the name of
                // the client, responsible or attention actor. The groups are ANDed, so for
                // ["smith", " ", "paris"] both "smith" and "paris" must match somewhere.
                foreach (string x in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    //search at the beginning
                    Criteria innerCriteria = new Criteria();
                    innerCriteria.Add(new Criterion(IndexedDataEntity.Client, StandardIndexedAttributes.SearchString, x, Criterion.Operators.Similar), Criteria.LogicalOperartors.And);
                    innerCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, x, Criterion.Operators.Like, "client_actor"), Criteria.LogicalOperartors.Or);
                    innerCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, x, Criterion.Operators.Like, "responsible_actor"), Criteria.LogicalOperartors.Or);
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

            // Returns null instead of an empty Criteria, so callers can tell that nothing was
            // requested.
            return criteria.IsEmpty ? null : criteria;
        }

        public static bool isActive(Actor actor, Context context)
        {
            // A client actor without a client matter counts as active; one with a matter is active
            // until its End date is set.
            ClientMatter clientMatter = GetClientMatter(actor.Id, context);
            if( clientMatter == null ) return true;

            return !clientMatter.End.HasValue;
        }

        public static ICriteria BuildIndexedClientPresetCriteria(ICriteria presetCriteria, bool? showFilterActive)
        {
            // A null showFilterActive returns the preset unchanged, possibly null. Otherwise the
            // preset is ANDed with a state test. True keeps clients with no End and a set Start.
            // False adds End set, then joins Start unset with Or.
            if (showFilterActive.HasValue)
            {
                Criteria filterActive = new Criteria();
                if (presetCriteria != null)
                {
                    filterActive.Add(presetCriteria, Criteria.LogicalOperartors.And);
                }
                if (showFilterActive.Value)
                {
                    filterActive.Add(new Criterion(IndexedDataEntity.Client, IndexedClientAttributes.End, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
                    filterActive.Add(new Criterion(IndexedDataEntity.Client, IndexedClientAttributes.Start, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
                }
                else
                {
                    filterActive.Add(new Criterion(IndexedDataEntity.Client, IndexedClientAttributes.End, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
                    filterActive.Add(new Criterion(IndexedDataEntity.Client, IndexedClientAttributes.Start, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);
                }
                return filterActive;
            }

            return presetCriteria;
        }

        /// <summary>
        /// Add filter for authorized clients
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static ICriteria AppendClientActorRestrictionCriteria(Context context)
        {
            StorageAttributesMapper attributesMappingActor = context.Storage.GetAttributesMapping(IndexedDataEntity.Actor);

            // Column names are prefixed with the client_actor alias, the same alias BuildCriteria
            // uses for the client actor's name, and mapped through the storage's actor attribute
            // mapping.
            return Singleton<PermissionManager>.Instance.AppendAuthorizedActor(new Criteria(), "client_actor." + attributesMappingActor.Get(StandardAttributes.Id), "client_actor." + attributesMappingActor.Get(IndexedActorAttributes.IsRestricted), context);
        }

        public static ClientMatter GetClientMatter(int actorId, Context context)
        {
            Criteria criteria = new Criteria();
            // Matches matters whose client actor is this actor and whose type system id equals the
            // fixed value also used for the matter type classification lookup in
            // GetOrCreateClientMatter.
            criteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, actorId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, 23, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            IndexedMatterCollection matters = new IndexedMatterCollection(context);
            // Permission restrictions are lifted so the lookup finds the matter whatever the
            // current user may see.
            matters.UnrestrictedPermission = true;
            matters.SortDescriptor.Add(IndexedDataEntity.Matter, StandardAttributes.Id, SortOrder.Ascending);
            // With ascending id order, the lowest id wins when several matters match; the cast
            // yields null if the created object is not a ClientMatter.
            if( matters.Load(criteria, 0,0) == Status.Success && matters.Count > 0)
            {
                return UnrestrictedMatterCreator.Instance.Create(matters.Select(x => x.Id).First(), context) as ClientMatter;
            }
            return null;
        }

        public static ClientMatter GetOrCreateClientMatter(int actorId, Context getClientContext, bool logOnMissingClientBO = true)
        {
            ClientMatter clientMatter = GetClientMatter(actorId, getClientContext);
            if (clientMatter == null)
            {
                // Writes happen in a clone, so the caller's context keeps its read-only flag and
                // mode.
                Context context = getClientContext.Clone();

                if (getClientContext.IsReadOnly)
                {
                    context.IsReadOnly = false; //force to Change context mode to be able to write 
                }

                context.Mode = ContextMode.Migration;
                // Without this matter type item no client matter can be built, so the method logs
                // and returns null.
                ClassificationItem matterClassification = BTClassification.GetClassificationItemBySystemId(23, ClassificationSystemIds.MatterTypes, context);
                if (matterClassification == null)
                {
                    Log.Error("MatterTypeSystemIds.Client not found");
                    return null;
                }

                // An actor with no ClientBO is not a client; null is returned, logged only when
                // logOnMissingClientBO is true.
                ClientBO cli = BTActor.GetClientBO(actorId, context, false);
                if (cli == null)
                {
                    if (logOnMissingClientBO)
                    {
                        Log.Error("GetOrCreateClientMatter - ClientBO not found : {0}", actorId);
                    }
                    return null; //not a client
                }
                // The new matter is non-billable and copies number, description and language from
                // the client and its actor.
                clientMatter = BTMatter.CreateMatter(matterClassification, context) as ClientMatter;
                clientMatter.PricingModeSystemId = PricingModeIds.NonBillable;
                clientMatter.Number = cli.Number;
                clientMatter.Description = cli.Actor.DisplayName;
                clientMatter.Language = cli.Actor.Language;
                // Start falls back through three sources: the client's own Start, else the
                // earliest Start among the actor's existing matters, else today.
                clientMatter.Start = DateTime.Now.Date;

                //Update Start date to mirror to ClientBo
                if (cli.Start.HasValue)
                {
                    clientMatter.Start = cli.Start;
                }
                else
                {
                    //use the oldest matter "start" date
                    IndexedMatterCollection matters = new IndexedMatterCollection(getClientContext);
                    matters.MaxCount = 1;
                    // Nulls sort last, so a dated matter is preferred over an undated one;
                    // MaxCount 1 keeps only that first row.
                    matters.SortDescriptor.Add(IndexedDataEntity.Matter, IndexedMatterAttributes.Start, SortOrder.Ascending, sortNullOptions: SortNullOptions.NullsLast);
                    matters.Load(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, cli.ActorId, Criterion.Operators.Equal));
                    if (matters.OfType<IndexedMatter>().Any())
                    {
                        clientMatter.Start = matters.OfType<IndexedMatter>().First().Start;
                    }
                }

                // The client actor is always added; the responsible actor is added under both the
                // client-responsible and matter-responsible roles, and the respondent only when
                // set.
                BTMatter.AddIntervenor(clientMatter, cli.Actor, IntervenorRoleSystemIds.Client);
                if (cli.Responsible != null)
                {
                    BTMatter.AddIntervenor(clientMatter, cli.Responsible, IntervenorRoleSystemIds.ClientResponsible);
                    BTMatter.AddIntervenor(clientMatter, cli.Responsible, IntervenorRoleSystemIds.MatterResponsible);
                }
                if (cli.Respondent != null)
                {
                    BTMatter.AddIntervenor(clientMatter, cli.Respondent, IntervenorRoleSystemIds.ClientRespondant);
                }
                clientMatter.Classifications.DisableObligatoryRule = true; //"Legacy import" classifications are missing, OBVATO/Desktop displays Identification - Language (and most likely split)
                // On a failed save nothing is returned, so callers see null just as for a missing
                // client.
                Status status = clientMatter.Save();
                if (status != Status.Success)
                {
                    Log.Error("Could Note save ClientMatter {0} : {1}", clientMatter.Number, status);
                    return null;
                }
                // Reloads the saved matter through the caller's original context, not the writable
                // clone.
                clientMatter = MatterCreator.Instance.Create(clientMatter.Id, getClientContext) as ClientMatter;
            }
            return clientMatter;
        }

        static Logger Log
        {
            get
            {
                // Created on first use and kept in the static field for later calls.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.BusinessTools.BTClient");
                }
                return m_logger;
            }
        }

    }

}
