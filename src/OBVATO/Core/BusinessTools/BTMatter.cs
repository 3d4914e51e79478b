/*
 * Runs matter searches, counts, id lists and filter syncing against the indexed matter store and
 * the two matter report views, and maintains that index. Each search entry point follows the same
 * path: create the collection, combine search words, filters and extra criteria into one criteria
 * tree, then load, query, count or fetch ids. The indexation part drops the indexes, rebuilds
 * every indexed matter in id-ordered batches from fully loaded matters, and then recreates the
 * indexes. Matter deletion removes dependent rows in one storage transaction and stops at the
 * first failing status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using SortOrder = OBVATO.Core.DataObjects.SortOrder;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Business tools for Matter Manager
    /// </summary>
    public partial class BTMatter
    {
        #region Search methods
        /// <summary>
        /// Returns Matter Ids searched from DB
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sortDescriptor"></param>
        /// <param name="searchWords"></param>
        /// <param name="filters"></param>
        /// <param name="additionalCriteria"></param>
        /// <returns></returns>
        public static List<int> SearchMatterIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, IndexedMatterFilters filters = null, ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            // The search words go to the collection as well as into the criteria built below, so
            // the collection gets them directly too.
            var collection = new IndexedMatterCollection(context, searchWords);
            var criteria = BuildCriteria(context, searchWords, filters, additionalCriteria);
            collection.SortDescriptor = sortDescriptor;
            // When idAttribute is null, which ids come back is left to GetIds; the criteria may be
            // null when no words, filters or extra criteria were given.
            return collection.GetIds(idAttribute, criteria);
        }

        /// <summary>
        /// Returns number of Matter searched from DB
        /// </summary>
        /// <param name="context"></param>
        /// <param name="searchWords"></param>
        /// <param name="filters"></param>
        /// <param name="additionalCriteria"></param>
        /// <returns></returns>
        public static long CountMatters(Context context, string[] searchWords = null, IndexedMatterFilters filters = null, ICriteria additionalCriteria = null)
        {
            // Built the same way as in SearchMatterIds, so a count matches the ids returned there
            // for the same inputs, apart from paging.
            var collection = new IndexedMatterCollection(context, searchWords);
            var criteria = BuildCriteria(context, searchWords, filters, additionalCriteria);
            return collection.QueryCount(criteria);
        }

        /// <summary>
        /// Returns Matter Collection searched from DB
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sortDescriptor"></param>
        /// <param name="searchWords"></param>
        /// <param name="filters"></param>
        /// <param name="additionalCriteria"></param>
        /// <param name="limit"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static IndexedMatterCollection SearchMatters(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, IndexedMatterFilters filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, uint limit = 0, uint offset = 0)
        {
            // The offset and limit only apply to the load below; the sort is set first so the page
            // is taken from the sorted result.
            var collection = new IndexedMatterCollection(context, searchWords);
            var criteria = BuildCriteria(context, searchWords, filters, additionalCriteria);
            collection.SortDescriptor = sortDescriptor;
            Status status = Status.Success;
            // With an attribute list only those attributes are queried; without one, full entities
            // are loaded through Load.
            if (attributes != null)
                status = collection.Query(attributes, criteria, offset, limit);
            else
                status = collection.Load(criteria, offset, limit);
            // Any failure status is turned into a null result, so callers must check for null
            // rather than for an empty collection.
            if (status != Status.Success)
            {
                collection = null;
            }
            return collection;
        }

        /// <summary>
        /// Synchronizes filters from a Matter collection
        /// </summary>
        /// <param name="context"></param>
        /// <param name="filters"></param>
        /// <param name="searchWords"></param>
        /// <param name="additionalCriteria"></param>
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // Without read access to indexed matters the method returns and the filters are left
            // as they were.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(IndexedMatter), BTFeaturePermission.Actions.Read, context))
            {
                DataAccessBase dataAccessor = new DAIndexedMatter(context.Storage);
                // With syncWithSearchWordsOnly true (the default) the filters themselves are kept
                // out of the criteria, so the synced filter values depend only on the search words
                // and the additional criteria.
                var criteria = BuildCriteria(context, searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
                BTFilter.SyncFilters(typeof(IndexedMatter), dataAccessor, criteria, filters, context);
            } 
        }

        /// <summary>
        /// Builds criteria for a search
        /// </summary>
        /// <param name="context"></param>
        /// <param name="searchWords"></param>
        /// <param name="filters"></param>
        /// <param name="additionalCritria"></param>
        /// <returns></returns>
        public static Criteria BuildCriteria(Context context, string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            // Every non-empty part is ANDed into this root; if none is added, the method returns
            // null instead of an empty criteria.
            var criteria = new Criteria();

            #region Search words
            if (searchWords != null)
            {
                // Null, empty and whitespace-only words are skipped, so an array such as [" ", ""]
                // adds no search condition.
                foreach (var searchString in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    // Search in both the indexed Matter and the indexed Intervenors
                    var searchStringCriteria = new Criteria(); 

                    // The first branch matches the word against the matter's indexed search string
                    // with the Similar operator.
                    searchStringCriteria.Add(
                        new Criterion(IndexedDataEntity.Matter, StandardIndexedAttributes.SearchString, searchString, Criterion.Operators.Similar),
                        Criteria.LogicalOperartors.And);

                    // The second branch is ORed in, so a matter also matches when one of its
                    // intervenor actors has the word in its name.
                    searchStringCriteria.Add(GetMatterIntervenorActorSearchStringCriteria(context, searchString), Criteria.LogicalOperartors.Or);
                    // Each word's group is ANDed with the others: ["smith", "lease"] gives (search
                    // string similar to smith OR actor name contains smith) AND (the same for
                    // lease), so every word must match somewhere.
                    criteria.Add(searchStringCriteria, Criteria.LogicalOperartors.And);
                }
            }
            #endregion

            #region Filters
            if (filters != null)
            {
                criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }
            #endregion

            #region Additional criteria
            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }
            #endregion

            // Returning null lets callers pass "no criteria" straight to Load, Query, QueryCount
            // and GetIds.
            if (!criteria.IsEmpty)
                return criteria;
            else
                return null;
        }

        private static ICriteria GetMatterIntervenorActorSearchStringCriteria(Context context, string searchString)
        {
            // Alias for the actor table so its columns can be qualified inside the subquery.
            string actorAlias = "intervenor_actor";

            var storage = context.Storage;
            // Column and table names come from the storage mappings, not from literals, so the
            // fragment follows whatever names the storage maps these attributes to.
            var actorMapper = storage.GetAttributesMapping(IndexedDataEntity.Actor);
            var actorTableName = storage.TableName(IndexedDataEntity.Actor);
            var intervenorMapper = storage.GetAttributesMapping(MatterEntity.Intervenor);
            var intervenorTableName = storage.TableName(MatterEntity.Intervenor);
            var matterMapper = storage.GetAttributesMapping(IndexedDataEntity.Matter);
            var matterTableName = storage.TableName(IndexedDataEntity.Matter);

            // A query builder is used so that values go through FormatParam, and its command text
            // then serves as a raw SQL fragment.
            var partialCommand = storage.CreateQueryBuilder();

            #region Write partial sql command
            // The EXISTS subquery is correlated to the outer matter table by its id, so it is true
            // for a matter when at least one matching intervenor row exists.
            partialCommand += "(EXISTS(SELECT 1 FROM " + intervenorTableName;
            partialCommand += "LEFT JOIN " + actorTableName + " AS " + actorAlias;
            partialCommand += "ON " + actorAlias + "." + actorMapper.Get(StandardAttributes.Id);
            partialCommand += "= " + intervenorTableName + "." + intervenorMapper.Get(IntervenorAttributes.ActorId);
            partialCommand += "WHERE " + intervenorTableName + "." + intervenorMapper.Get(IntervenorAttributes.MatterId);
            partialCommand += "= " + matterTableName + "." + matterMapper.Get(StandardAttributes.Id);
            // Intervenor rows whose Deleted flag is set are left out, so removed intervenors do
            // not make a matter match.
            partialCommand += "AND " + intervenorMapper.Get(TrackingAttributes.Deleted) + "=" + partialCommand.FormatParam(false);
            partialCommand += "AND lower(unaccent(" + actorAlias + "." + actorMapper.Get(IndexedActorAttributes.Name) + "))";
            // The word is wrapped in % on both sides, and both sides go through lower and unaccent
            // with ILIKE, so the match is a case- and accent-insensitive substring match:
            // searching "Eve" would match an actor named "Ève Martin".
            partialCommand += "ILIKE lower(unaccent(" + partialCommand.FormatParam("%" + searchString + "%") + "))))";
            #endregion

            // Trailing semicolons are trimmed from the command text because the fragment is
            // embedded inside a larger WHERE clause as a literal.
            var literal = new Litteral(partialCommand.CommandText.TrimEnd(new char[] { ';' }));

            // A Literal criterion with no entity or attribute, so the fragment is inserted into
            // the query as written.
            return new Criterion(null, null, literal, Criterion.Operators.Literal, null);
        }

        #endregion

        #region Indexation
        /// <summary>
        /// Drops the Matter indexes, resynchronizes the indexed Matters and recreates the indexes
        /// </summary>
        public static Status FixIndexedMatter(Context context, IJCProgress progress)
        {
            var status = Status.Success;

            #region Delete
            // If dropping the indexes fails, the method returns at once and nothing is
            // recalculated or recreated.
            status = DeleteMatterIndexes(context);
            if (status != Status.Success)
            {
                return status;
            }
            #endregion

            #region Recalculate
            // Batch size for loading matters and their related rows per round.
            uint limitSize = 999; // Query limit, 2100 / {Number of attributes}

            if (progress != null)
            {
                progress.Reset(CoreStrings.StepAppOptimization);
                progress.IncrementValue(null, "Mise à jour des dossiers indexés..");

            }
            // The total count sets the progress maximum and the number of batches.
            var matterCollection = new MatterCollection(context);
            var matterCount = matterCollection.QueryCount(null);
            if (progress != null)
            {
                progress.Value = 0;
                progress.Maximum = matterCount;
            }
            
            // The loop runs matterCount / limitSize + 1 times using integer division: for 2000
            // matters, 2000 / 999 = 2, so batches start at offsets 0, 999 and 1998, and the last
            // one loads 2 matters; with exactly 1998 matters the third batch loads none.
            for (var i = 0; i <= matterCount / limitSize; i++)
            {
                matterCollection = new MatterCollection(context);
                // Sorting by id ascending keeps the paging stable, so consecutive offsets do not
                // skip or repeat matters.
                matterCollection.SortDescriptor.Add(MatterEntity.Matter, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
                matterCollection.Load((uint)i * limitSize, limitSize);
                // Classification links, items and definitions are loaded in that order and then
                // assigned back in reverse, so each matter ends up with complete classification
                // objects before the sync.
                var relatedMatterClassificationLinks = matterCollection.LoadRelatedClassifications();
                var relatedMatterClassifications = relatedMatterClassificationLinks.LoadRelatedClassificationItems();
                var relatedMatterClassificationDefs = relatedMatterClassifications.LoadRelatedClassificationDefs();
                relatedMatterClassifications.AssignClassificationDefs(relatedMatterClassificationDefs);
                relatedMatterClassificationLinks.AssignClassificationItems(relatedMatterClassifications);
                matterCollection.AssignClassifications(relatedMatterClassificationLinks);
                // The same classification chain is repeated for the intervenors, which are then
                // attached to their matters.
                var relatedMatterIntervenors = matterCollection.LoadRelatedIntervenors();
                relatedMatterClassificationLinks = relatedMatterIntervenors.LoadRelatedClassifications();
                relatedMatterClassifications = relatedMatterClassificationLinks.LoadRelatedClassificationItems();
                relatedMatterClassificationDefs = relatedMatterClassifications.LoadRelatedClassificationDefs();
                relatedMatterClassifications.AssignClassificationDefs(relatedMatterClassificationDefs);
                relatedMatterClassificationLinks.AssignClassificationItems(relatedMatterClassifications);
                relatedMatterIntervenors.AssignClassifications(relatedMatterClassificationLinks);
                matterCollection.AssignIntervenors(relatedMatterIntervenors);
                // Metadata is loaded and attached last, so SyncFrom sees the matter with
                // classifications, intervenors and metadata all in place.
                var relatedMatterMetaDatas = matterCollection.LoadRelatedMetaDatas();
                matterCollection.AssignMetaDatas(relatedMatterMetaDatas);
                foreach (var matter in matterCollection)
                {
                    // An indexed matter with the same id is reused when the creator returns one;
                    // otherwise a new one is created, and in both cases it is filled from the
                    // source matter.
                    var indexedMatter = Singleton<IndexedMatterCreator>.Instance.Create(matter.Id, context) ?? new IndexedMatter(context);
                    indexedMatter.SyncFrom(matter);
                    if (progress != null)
                    {
                        progress.Value++;
                    }
                }
            }
            #endregion

            #region Recreate indexes
            // The result of recreating the indexes is the method's status; no status is taken from
            // the per-matter syncs above.
            status = CreateMatterIndexes(context);
            #endregion

            return status;
        }

        /// <summary>
        /// Deletes the indexes associated to Matters
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static Status DeleteMatterIndexes(Context context)
        {
            var dataAccessor = new DAIndexedMatter(context.Storage);
            return dataAccessor.DeleteIndexes();
        }

        /// <summary>
        /// Deletes a matter in storage
        /// </summary>
        /// <param name="matterId"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static Status DeleteMatter(int matterId, Context context)
        {
            // The matter is loaded by id first because the overload below needs the full entity
            // for its type, class id and context.
            Matter matter = Singleton<MatterCreator>.Instance.Create(matterId, context);
            if (matter == null)
            {
                return Status.Success; // already deleted
            }

            return DeleteMatter(matter);
            
        }

        /// <summary>
        /// Deletes a matter in storage
        /// </summary>
        /// <param name="matter"></param>
        /// <returns></returns>
        public static Status DeleteMatter(Matter matter)
        {
            Context context = matter.Context;
            var status = Status.Success;

            // All deletions run inside one storage transaction; the delegate's returned status is
            // the method's result, and a non-success return ends the work at that step.
            return context.Storage.Transaction((DbStorage.MethodInTransaction)delegate
            {
                #region Arrêts ministériels
                // For ordinance matters, the link from an indexed actor to this matter is cleared
                // instead of deleting the actor.
                if (matter.MatterTypeSystemId == (int)MatterTypesWithIndex.Ordinance)
                {
                    var indexedActorCollection = new IndexedActorCollection(context, null);
                    indexedActorCollection.Load(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.MinuteBookId, matter.Id, Criterion.Operators.Equal));
                    if (indexedActorCollection.Any())
                    {
                        // Only the first indexed actor found is updated: its MinuteBookId is set
                        // to 0 and it is saved.
                        var indexedActor = indexedActorCollection.FirstOrDefault() as IndexedActor;
                        if (indexedActor != null)
                        {
                            indexedActor.MinuteBookId = 0;
                            status = indexedActor.Save();
                        }
                    }
                    // A failed save stops the deletion before any other dependent row is touched.
                    if (status != Status.Success)
                    {
                        return status;
                    }
                }
                #endregion

                #region JALTETRO
                // JALTETRO documents are looked up by the matter's class Id and its Id together.
                if (matter.MatterTypeSystemId == (int)MatterTypesWithIndex.JaltetroDoc)
                {
                    // Both the class id and the object id must match, so documents of other object
                    // classes that share the numeric id are not deleted.
                    var jaltetroCollection = new JaltetroDocCollection(context);
                    var jaltetroCriteria = new Criteria();
                    jaltetroCriteria.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, matter.ClassId, Criterion.Operators.Equal));
                    jaltetroCriteria.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, matter.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                    jaltetroCollection.Load(jaltetroCriteria);

                    foreach (var jaltetroDoc in jaltetroCollection)
                    {
                        BTJaltetro.DeleteJALTETRODoc(jaltetroDoc);
                    }
                }
                #endregion

                #region Activities
                var activityCollection = new ActivityCollection(context);
                var criteria = new Criteria();
                criteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.MatterId, matter.Id, Criterion.Operators.Equal));
                // For matters that are not JALTETRO documents, only activities of the date, time and
                // departure definitions are deleted. Other activity types stay.
                if (matter.MatterTypeSystemId != (int)MatterTypesWithIndex.JaltetroDoc)
                {
                    // When the JALTETRO document has been built, only the activity with date of document was left
                    // But the others must be deleted
                    // So skip the following filters for the JALTETRO document
                    var allowedActivityDefinitions = new List<int>();
                    // Each definition is looked up by its system id and added only if found, so a
                    // missing definition narrows the list rather than failing.
                    var date = BTActivityDefinition.GetActivityDefinition((int)ActivityTypeSystemIds.DateDossier, context);
                    if (date != null) allowedActivityDefinitions.Add(date.Id);
                    var heure = BTActivityDefinition.GetActivityDefinition((int)ActivityTypeSystemIds.HeureDossier, context);
                    if (heure != null) allowedActivityDefinitions.Add(heure.Id);
                    var dateDepart = BTActivityDefinition.GetActivityDefinition((int)ActivityTypeSystemIds.DateDepart, context);
                    if (dateDepart != null) allowedActivityDefinitions.Add(dateDepart.Id);

                    // If none of the three definitions exists, no definition filter is added and
                    // every activity of the matter is loaded and deleted.
                    if (allowedActivityDefinitions.Count > 0)
                        criteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.DefinitionId, allowedActivityDefinitions.ToArray(), Criterion.Operators.In));
                }
                // For JALTETRO matters only the matter id criterion applies, so all their
                // activities are deleted.
                activityCollection.Load(criteria);

                // Each activity is deleted one by one; the first failure returns its status from
                // the transaction.
                foreach (var activity in activityCollection)
                {
                    status = activity.Delete();
                    if (status != Status.Success)
                        return status;
                }
                #endregion

                #region Chat
                // Each chat's user settings are deleted before the chat itself, so no setting is
                // left pointing at a deleted chat.
                var chatCollection = new ChatCollection(context);
                chatCollection.Load(new Criterion(BusinessEntity.Chat, ChatAttributes.MatterId, matter.Id, Criterion.Operators.Equal));
                foreach (var chat in chatCollection)
                {
                    var chatSettingCollection = new ChatUserSettingCollection(context);
                    chatSettingCollection.Load(new Criterion(BusinessEntity.ChatUserSetting, ChatUserSettingAttributes.ChatId, chat.Id, Criterion.Operators.Equal));
                    foreach (var setting in chatSettingCollection)
                    {
                        status = setting.Delete();
                        if (status != Status.Success)
                            return status;
                    }
                    status = chat.Delete();
                    if (status != Status.Success)
                        return status;
                }
                #endregion

                #region Attribution
                // Attribution logs are only handled when the schema check for "juris_mandat" at
                // "1.2" passes; otherwise this step is skipped.
                if (context.Storage.IsSchemaCreated("juris_mandat", "1.2"))
                {
                    var companyCollection = new AttributionLogCollection(context);
                    companyCollection.Load(new Criterion(JurisMandatEntity.AttributionLog, AttributionLogAttributes.MatterId, matter.Id, Criterion.Operators.Equal));
                    foreach (var attribution in companyCollection)
                    {
                        status = attribution.Delete();
                        if (status != Status.Success)
                            return status;
                    }
                }
                #endregion

                #region PPAInfo
                // PPA info rows are the last dependents removed; the matter itself is deleted only
                // after all steps above have succeeded.
                var ppaInfoCollection = new PPAInfoCollection(context);
                ppaInfoCollection.Load(new Criterion(LedgerEntity.PPAInfo, PPAInfoAttributes.MatterId, matter.Id, Criterion.Operators.Equal));
                foreach (var ppaInfo in ppaInfoCollection)
                {
                    status = ppaInfo.Delete();
                    if (status != Status.Success)
                        return status;
                }
                #endregion

                // Delete this Matter
                status = matter.Delete();

                return status;
            }, true);
        }

        /// <summary>
        /// Checks for if a matter has any active client assets
        /// </summary>
        /// <param name="context"></param>
        /// <param name="matterId"></param>
        /// <returns></returns>
        public static bool HasActiveClientAssets(int matterId, Context context)
        {
            // With no client assets for the matter, the method returns false without loading
            // transactions.
            var clientAssetCollection = new ClientAssetCollection(context);
            clientAssetCollection.Load(new Criterion(LedgerEntity.ClientAsset, ClientAssetAttributes.MatterId, matterId, Criterion.Operators.Equal));
            if (clientAssetCollection.Count > 0)
            {
                // Transactions are loaded for all assets in one call and then attached to each
                // asset.
                clientAssetCollection.AssignTransactions(clientAssetCollection.LoadTransactions());
                
                foreach (var clientAsset in clientAssetCollection)
                {
                    // Validate last transaction is a transfer out
                    var lastTransaction = clientAsset.Transactions.OrderByDescending(x => x.Date).FirstOrDefault();
                    // Only the most recent transaction by date counts; an asset with no
                    // transactions gives null and is skipped, and the first asset whose last
                    // transaction has this type makes the result true.
                    if (lastTransaction != null && lastTransaction.Type == ClientAssetTransactionType.RemissionOfPossesion)
                    {
                        return true;
                    }
                }
            }

            // Reached when no asset's last transaction has that type.
            return false;
        }

        /// <summary>
        /// Recreates the indexes for Matters
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static Status CreateMatterIndexes(Context context)
        {
            // Counterpart of DeleteMatterIndexes; FixIndexedMatter calls it after rebuilding.
            var dataAccessor = new DAIndexedMatter(context.Storage);
            return dataAccessor.CreateIndexes();
        }

        /// <summary>
        /// Returns the allowed Matters MS Type from an arrays of Matter Ids
        /// </summary>
        /// <param name="matterIds"></param>
        /// <param name="context"></param>
        /// <param name="excludeDeleted"></param>
        /// <returns></returns>
        public static int[] GetAllowedMatterFromIds(int[] matterIds, Context context, bool excludeDeleted, bool excludeEmployee = true)
        {
            // Created without search words, since only type, deletion and id criteria are used.
            IndexedMatterCollection matterIndexedCollection = new IndexedMatterCollection(context, null);

            // The cast gives null when the returned criteria is null or not a Criteria, and the
            // fallback below then starts from an empty one.
            var criteria = GetNotAllowedIndexedMatterTypeCriteria(context, excludeEmployee, excludeDeleted) as Criteria;

            if (criteria == null)
                criteria = new Criteria();

            // The id list is ANDed on, so the result is the subset of the given ids that also pass
            // the type and deletion criteria.
            criteria.Add(new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, matterIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);

            // Returned ids come from the index query, not from the input array.
            return matterIndexedCollection.GetIds(null, criteria, true).ToArray();
        }

        #endregion
        #region MatterReport

        /// <summary>
        /// Returns Matter Collection searched from DB
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sortDescriptor"></param>
        /// <param name="searchWords"></param>
        /// <param name="filters"></param>
        /// <param name="additionalCriteria"></param>
        /// <param name="limit"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static MatterReport GetMatterReportList(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            // The search words are stored on the report collection in addition to being turned
            // into criteria below.
            var collection = new MatterReport(context);
            collection.SearchText = searchWords; // setting property in collection

            var criteria = BuildMatterReportCriteria(context, searchWords, filters, additionalCriteria);
            collection.SortDescriptor = sortDescriptor;
            Status status = Status.Success;
            // As in SearchMatters, an attribute list queries only those attributes and null loads
            // full rows.
            if (attributes != null)
                status = collection.Query(attributes, criteria, offset, limit);
            else
                status = collection.Load(criteria, offset, limit);
            // A failed load returns null, and the type strings and assignee names are only filled
            // on success.
            if (status != Status.Success)
            {
                collection = null;
            }
            else
            {
                // Type strings are loaded before assignee names; both run on the rows already
                // loaded for this page.
                collection.LoadTypeStrings();

                /* Dynamic properties from collection interfaces */
                collection.LoadAssigneeActorNames();
            }
            
            return collection;
        }

        public static List<int> GetMatterReportIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            var collection = new MatterReport(context);
            var criteria = BuildMatterReportCriteria(context, searchWords, filters, additionalCriteria);
            collection.SortDescriptor = sortDescriptor;
            // The ids are read on the indexed matter entity, with the sort set above applied.
            return collection.GetIds(IndexedDataEntity.Matter, idAttribute, null, criteria);
        }

        public static long GetMatterReportCount(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            var collection = new MatterReport(context);
            var criteria = BuildMatterReportCriteria(context, searchWords, filters, additionalCritria);

            return collection.QueryCount(criteria);
        }

        public static MatterReportFilters CreateMatterReportFilters(Context context)
        {
            // Filters class is useless, available only to manipulate MatterFilters
            var filters = new MatterReportFilters(context);
            // Initialize must run before the filters are returned, so callers get filters ready
            // for use.
            filters.Initialize();
            return filters;
        }

        public static void SyncMatterReportFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // The permission is checked against Matter, not IndexedMatter as in SyncFilters;
            // without access the filters are left unchanged.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(Matter), BTFeaturePermission.Actions.Read, context))
            {
                DataAccessCollector dataAccessor = new DAMatterReport(context.Storage);
                // As in SyncFilters, the filters are left out of the criteria unless
                // syncWithSearchWordsOnly is false.
                var criteria = BuildMatterReportCriteria(context, searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
                BTFilter.SyncFilters(dataAccessor, criteria, filters, context);
            }
        }

        public static Criteria BuildMatterReportCriteria(Context context, string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            var criteria = new Criteria();

            #region Search words
            if (searchWords != null)
            {
                // Based on the assumption that the client only has one intervenor which is the client himself 
                // The following search strings might not work if there are more than one intervenor.
                // If we want to add more intervenors, we need to change Matter_Report_A to return 2 records for every single filter

                foreach (var searchString in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    // Search in both the indexed Matter and the indexed Intervenors
                    var searchStringCriteria = new Criteria(); 

                    searchStringCriteria.Add(
                        new Criterion(IndexedDataEntity.Matter, StandardIndexedAttributes.SearchString, searchString, Criterion.Operators.Similar),
                        Criteria.LogicalOperartors.And);

                    // Same per-word OR of the search string and the intervenor actor EXISTS
                    // fragment as in BuildCriteria, with the words ANDed together.
                    searchStringCriteria.Add(GetMatterIntervenorActorSearchStringCriteria(context, searchString), Criteria.LogicalOperartors.Or);
                    criteria.Add(searchStringCriteria, Criteria.LogicalOperartors.And);
                }
            }
            #endregion

            #region Filters
            if (filters != null)
            {
                criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }
            #endregion

            #region Additional criteria
            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }
            #endregion

            // Returns null when there are no words, filters or extra criteria, like BuildCriteria.
            if (!criteria.IsEmpty)
                return criteria;
            else
                return null;
        }

        #endregion
        #region CorpoMatterReport

        /// <summary>
        /// Returns CorpoMatter Collection searched from DB
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sortDescriptor"></param>
        /// <param name="searchWords"></param>
        /// <param name="filters"></param>
        /// <param name="additionalCriteria"></param>
        /// <param name="limit"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static CorpoMatterReport GetCorpoMatterReportList(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            var collection = new CorpoMatterReport(context);
            // As for MatterReport, the search words are stored on the collection before the
            // criteria are built.
            collection.SearchText = searchWords; // setting property in collection

            var criteria = BuildCorpoMatterReportCriteria(context, searchWords, filters, additionalCriteria);
            collection.SortDescriptor = sortDescriptor;
            Status status = Status.Success;
            if (attributes != null)
                status = collection.Query(attributes, criteria, offset, limit);
            else
                status = collection.Load(criteria, offset, limit);
            // On failure the result is null; on success only assignee actor names are loaded, with
            // no type strings as in the matter report.
            if (status != Status.Success)
            {
                collection = null;
            }
            else
            {
                /* Dynamic properties from collection interfaces */
                collection.LoadAssigneeActorNames();
            }

            return collection;
        }

        public static List<int> GetCorpoMatterReportIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            var collection = new CorpoMatterReport(context);
            var criteria = BuildCorpoMatterReportCriteria(context, searchWords, filters, additionalCriteria);
            collection.SortDescriptor = sortDescriptor;
            // The ids are read on the indexed matter entity, as for the matter report.
            return collection.GetIds(IndexedDataEntity.Matter, idAttribute, null, criteria);
        }

        public static long GetCorpoMatterReportCount(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            var collection = new CorpoMatterReport(context);
            var criteria = BuildCorpoMatterReportCriteria(context, searchWords, filters, additionalCritria);

            return collection.QueryCount(criteria);
        }

        public static void SyncCorpoMatterReportFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // Same permission gate on Matter read access as the matter report filter sync.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(Matter), BTFeaturePermission.Actions.Read, context))
            {
                DataAccessCollector dataAccessor = new DACorpoMatterReport(context.Storage);
                // Filters are left out of the criteria unless syncWithSearchWordsOnly is false, so
                // by default the synced values follow the search words and additional criteria.
                var criteria = BuildCorpoMatterReportCriteria(context, searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
                BTFilter.SyncFilters(dataAccessor, criteria, filters, context);
            }
        }

        #endregion
    }
}
