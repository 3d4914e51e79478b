/*
 * Provides conflict-of-interest lookups. It finds actor ids whose full name contains every
 * searched word, plus the actor ids of corporations whose other names contain every word. It then
 * turns matches into numbered ConflictOfInterest rows for intervenors, matter descriptions and
 * clients. A second group builds the filtered, sorted and paged matter-intervenor conflict report.
 * Its count, index and filter-sync variants all go through BuildIntervenorCriteria, so they see
 * the same rows. The last group reads or creates ConflictStatus records per actor and matter and
 * saves one state across several matters. All methods are static, and the only shared state is the
 * lazily created logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Corporate;
using OBVATO.Core.Security;

using OBVATO.Utilities.Logging;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools
{
    #region Conflict of Interests

    public static class BTConflictOfInterest
    {
        private static Logger m_logger;
        /// <summary>
        /// Created on first read and cached in m_logger for later calls.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.BTConflictOfInterest");
                return m_logger;
            }
        }

        #region Conflict Criteria

        /// <summary>
        /// Returns the ids of actors whose FullName matches every word, followed by the ActorId of
        /// each CorporationInfo whose other names match every word. The two lists are concatenated
        /// without removing duplicates, so an actor found both ways appears twice. A failed load
        /// leaves out only that step's ids. Null or empty input returns an empty array.
        /// </summary>
        public static int[] GetConflictActorIds(string searchedWord, Context context)
        {
            IEnumerable<int> conflictActorsIds = new List<int>();

            if (string.IsNullOrEmpty(searchedWord))
                return conflictActorsIds.ToArray();

            // Split() with no arguments splits on any whitespace. Two adjacent spaces yield an
            // empty entry, which is passed to BuildLikeCriteria like any other word.
            string[] searchedWords = searchedWord.Split();
            //Actor ids with same full name
            ActorCollection conflictActors = new ActorCollection(context);
            Criteria actorCriteria = BuildLikeCriteria(BusinessEntity.Actor, ActorAttributes.FullName, searchedWords);
            if (conflictActors.Load(actorCriteria) == Status.Success)
            {
                var ids = conflictActors.Select(x => x.Id).ToList();
                conflictActorsIds = conflictActorsIds.Concat(ids);
            }
            
            //ShareHolder ids that have same ShareHolder Spousal other names
            var conflictOtherNames = new OtherNameCollection(context);
            actorCriteria = BuildLikeCriteria(CorporateEntities.OtherName, OtherNameAttributes.Name, searchedWords);
            if (conflictOtherNames.Load(actorCriteria) == Status.Success)
            {
                // Several matching other names of one corporation collapse to a single id through
                // Distinct before the ids feed an In criterion on CorporationInfo.
                List<int> otherNamesShareholderIds = conflictOtherNames.Select(x => x.CorporationId).Distinct().ToList();
                CorporationInfoCollection shareHolders = new CorporationInfoCollection(context);
                //Tous les ids sont des ids shareholder
                if (shareHolders.Load(new Criterion(CorporateEntities.CorporationInfo, StandardAttributes.Id, otherNamesShareholderIds.ToArray(), Criterion.Operators.In)) == Status.Success)
                {
                    conflictActorsIds = conflictActorsIds.Concat(shareHolders.Select(x => x.ActorId));
                }
            }
            return conflictActorsIds.ToArray();
        }

        #endregion

        #region Conflict reports data

        //*** Retourne la liste des matters des interenants avec la description de l'interenant concerné
        public static List<ConflictOfInterest> GetIntervenorConflict(string searchedWord, int[] actorIds, Context context)
        {
            var intervenorReport = new List<ConflictOfInterest>();
            if (string.IsNullOrEmpty(searchedWord))
                return intervenorReport;

            string[] searchedWords = searchedWord.Split();
            // The words search the matter-actor report, while the extra criterion keeps only rows
            // whose ActorId is in actorIds. A null report yields an empty list.
            ActorMatterReport report = BTMatterActor.SearchMatterActor(context, null, searchedWords, null, new Criterion(null, ActorMatterReportAttributes.ActorId, actorIds, Criterion.Operators.In));
            if (report != null)
            {
                foreach (ActorMatterReportItem item in report)
                {
                    // Ids are 1-based and sequential within this list only. The third report item
                    // gets id 3, and the other Get...Conflict methods restart their own numbering
                    // at 1.
                    int id = intervenorReport.Count + 1;
                    intervenorReport.Add(new ConflictOfInterest(id, item));
                }
            }
            return intervenorReport;
        }

        //*** Retourne la liste de mandat avec la description qui contient un des mots de recherche
        public static List<ConflictOfInterest> GetMatterDescriptionConflict(string searchText, Context context)
        {
            var matterDescriptionConflicts = new List<ConflictOfInterest>();
            if (string.IsNullOrEmpty(searchText))
                return matterDescriptionConflicts;
            string[] searchedWords = searchText.Split();
            MatterCollection conflictMatters = new MatterCollection(context);
            // Every word must match the matter description, because BuildLikeCriteria joins the
            // words with And.
            Criteria actorCriteria = BuildLikeCriteria(MatterEntity.Matter, MatterAttributes.Description, searchedWords);
            if (conflictMatters.Load(actorCriteria) == Status.Success)
            {
                foreach (Matter matter in conflictMatters)
                {
                    int id = matterDescriptionConflicts.Count + 1;
                    matterDescriptionConflicts.Add(new ConflictOfInterest(id, matter));
                }
            }
            return matterDescriptionConflicts;
        }

        //*** Retourne la liste des clients parmi les actors donnés
        public static List<ConflictOfInterest> GetClientsConflict(string searchText, int[] actorIds, Context context)
        {
            var clientsConflict = new List<ConflictOfInterest>();
            // Unlike GetIntervenorConflict, a null or empty actor list returns before any load is
            // made.
            if (string.IsNullOrEmpty(searchText) || actorIds == null || !actorIds.Any())
                return clientsConflict;
            string[] searchedWords = searchText.Split();
            IndexedActorCollection conflictClients = new IndexedActorCollection(context);
            Criteria crit = new Criteria();
            // Together with the next criterion, keeps only the given actors that have a non-null
            // client number.
            crit.Add(new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, actorIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.ClientNumber, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
            if (conflictClients.Load(crit) == Status.Success)
            {
                foreach (IndexedActor client in conflictClients)
                {
                    int id = clientsConflict.Count + 1;
                    // GetERCName runs its own lookups for each client, so the cost grows with the
                    // number of clients. A client without a responsible actor gets an empty
                    // string.
                    clientsConflict.Add(new ConflictOfInterest(id, client, GetERCName(client.Id, client.Type, context)));
                }
            }
            return clientsConflict;
        }

        /// <summary>
        /// Maps relation type codes to display names in a fixed order (2, 4, 5 through 10),
        /// whatever their order in RelationsTypes. Codes not tested here, such as 1 or 3, add
        /// nothing, and a code listed twice still adds its name once.
        /// </summary>
        public static List<string> GetRelationsTypesNameList(ConflictOfInterest conflict)
        {
            var relationsTypesNames = new List<string>();
            if (conflict == null || conflict.RelationsTypes == null)
                return relationsTypesNames;

            if (conflict.RelationsTypes.Contains(2))
                relationsTypesNames.Add(CoreStrings.IntervenorClassTypeName);
            if (conflict.RelationsTypes.Contains(4))
                relationsTypesNames.Add(CoreStrings.CorporationInfoClassTypeName);
            if (conflict.RelationsTypes.Contains(5))
                relationsTypesNames.Add(CoreStrings.AdministratorClassTypeName);
            if (conflict.RelationsTypes.Contains(6))
                relationsTypesNames.Add(CoreStrings.DirectorClassTypeName);
            if (conflict.RelationsTypes.Contains(7))
                relationsTypesNames.Add(CoreStrings.ShareholderClassTypeName);
            if (conflict.RelationsTypes.Contains(8))
                relationsTypesNames.Add(CoreStrings.AccountantClassTypeName);
            if (conflict.RelationsTypes.Contains(9))
                relationsTypesNames.Add(CoreStrings.AccountantFirmRelationTypeName);
            if (conflict.RelationsTypes.Contains(10))
                relationsTypesNames.Add(CoreStrings.IncorporatorClassTypeName);
            return relationsTypesNames;
        }

        /// <summary>
        /// Returns the Name of the actor set as ResponsibleId on the client's business object. It
        /// returns an empty string when there is no client object, no responsible id, or no actor
        /// comes back from the creator.
        /// </summary>
        private static string GetERCName(int actorId, ActorType type, Context context)
        {
            var clientBO = BTActor.GetClientBO(actorId, context, false);
            if (clientBO == null || !clientBO.ResponsibleId.HasValue)
                return string.Empty;
            IndexedActor ercActor = Singleton<IndexedActorCreator>.Instance.Create(clientBO.ResponsibleId.Value, context).CastTo<IndexedActor>();
            if(ercActor != null)
                return  ercActor.Name;
            return string.Empty;
        }
        #endregion


        #region Conflict of Interest - data access

       
        #region Misc

        /// <summary>
        /// Builds one Like criterion per word on the given entity attribute and joins them with
        /// And, so a row must match every word. For the words North and Star, the attribute must
        /// match both. An empty word array gives an empty Criteria.
        /// </summary>
        private static Criteria BuildLikeCriteria(Enum entity, Enum attribute, string[] searchedWords)
        {
            Criteria criteria = new Criteria();
            foreach (string searchWord in searchedWords)
            {
                criteria.Add(new Criterion(entity, attribute, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
            }
            return criteria;
        }

        #endregion

        #region Matter intervenor report
        /// <summary>
        /// Uses the same criteria builder as GetIntervenorReport, so the count covers the rows that
        /// method pages through.
        /// </summary>
        public static long GetIntervenorReportCount(int[] matterIds, Context context,
            string[] searchWords = null, Filter.FilterCollection filters = null, Filter.ICriteria additionalCritria = null)
        {
            DataObjects.MatterIntervenorConflictReport report = new DataObjects.MatterIntervenorConflictReport(matterIds, context);
            Filter.Criteria criteria = BuildIntervenorCriteria(searchWords, filters, additionalCritria);

            return report.QueryCount(criteria);
        }

        public static DataObjects.MatterIntervenorConflictReport GetIntervenorReport(
           int[] matterIds, Context context, DataObjects.SortDescriptor sortDescriptor = null,
           string[] searchWords = null, Filter.FilterCollection filters = null, Filter.ICriteria additionalCriteria = null,
           Enum[] attributes = null, uint limit = 0, uint offset = 0)
        {
            DataObjects.MatterIntervenorConflictReport report = new DataObjects.MatterIntervenorConflictReport(matterIds, context);
            var criteria = BuildIntervenorCriteria(searchWords, filters, additionalCriteria);

            report.SortDescriptor = sortDescriptor;
            DataObjects.Status status = DataObjects.Status.Success;
            // With attributes, only those columns are queried; otherwise full items are loaded.
            // Offset and limit are cast from uint to int, so values above int.MaxValue wrap to
            // negative numbers in the default unchecked context.
            if (attributes != null)
                status = report.Query(attributes, criteria, (int)offset, (int)limit);
            else
                status = report.Load(criteria, (int)offset, (int)limit);
            // Any non-success status returns null rather than a partly filled report.
            if (status != DataObjects.Status.Success)
                report = null;
            return report;
        }

        public static List<int> GetIntervenorReportIndexes(int[] matterIds, Context context,
            Filter.ICriteria selectionCriteria,
            DataObjects.SortDescriptor sortDescriptor = null,
            string[] searchWords = null, Filter.FilterCollection filters = null, Filter.ICriteria additionalCriteria = null)
        {
            DataObjects.MatterIntervenorConflictReport report = new DataObjects.MatterIntervenorConflictReport(matterIds, context);
            var criteria = BuildIntervenorCriteria(searchWords, filters, additionalCriteria);
            // Applies the same sort and criteria as GetIntervenorReport before GetIndexes
            // evaluates selectionCriteria.
            report.SortDescriptor = sortDescriptor;

            return report.GetIndexes(selectionCriteria, criteria);
        }

        public static void SyncIntervenorReportFilters(int[] matterIds, Context context,
          Filter.FilterCollection filters,
          string[] searchWords = null, Filter.ICriteria additionalCriteria = null,
          bool syncWithSearchWordsOnly = true)
        {
            DataAccess.DAMatterIntervenorConflictReport daReport = new DataAccess.DAMatterIntervenorConflictReport(context.Storage, matterIds);

            // By default the filters are left out of the criteria, so the data handed to
            // BTFilter.SyncFilters is narrowed only by the search words and additional criteria.
            // Passing false also applies the filters themselves.
            var criteria = BuildIntervenorCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);

            BTFilter.SyncFilters(daReport, criteria, filters, context);
        }
        /// <summary>
        /// Builds an In criterion over the selected conflict ids, or NotIn when exclude is true.
        /// With useReportAttributes it targets the report item's ConflictId instead of the
        /// ConflictStatus entity Id. Null or empty ids give null, which BuildIntervenorCriteria
        /// skips as no additional criterion.
        /// </summary>
        public static Filter.ICriteria GetIntervenorReportSelectionCriteria(int[] selectedIds, bool exclude, bool useReportAttributes = false)
        {
            if (selectedIds != null && selectedIds.Length > 0)
            {
                if (useReportAttributes)
                    return new Criterion(null, DataObjects.MatterIntervenorConflictReportItemAttributes.ConflictId, selectedIds, exclude ? Criterion.Operators.NotIn : Criterion.Operators.In);
                return new Criterion(BusinessEntity2.ConflictStatus, StandardAttributes.Id, selectedIds, exclude ? Criterion.Operators.NotIn : Criterion.Operators.In);
            }
            return null;
        }

        public static Criteria BuildIntervenorCriteria(string[] searchWords, Filter.FilterCollection filters, Filter.ICriteria additionalCritria)
        {
            Criteria criteria = new Criteria();
            if (searchWords != null)
            {
                // Blank or whitespace-only words are skipped, so empty entries from a double space
                // add no condition. Each remaining word becomes its own Like on the actor Name,
                // and all of them are joined with And.
                foreach (string s in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    Criteria c = new Criteria();
                    c.Add(new Criterion(DataObjects.IndexedDataEntity.Actor, IndexedActorAttributes.Name, s, Filter.Criterion.Operators.Like), Filter.Criteria.LogicalOperartors.And);

                    criteria.Add(c, Filter.Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
                criteria.Add(filters.ToCriteria(), Filter.Criteria.LogicalOperartors.And);

            if (additionalCritria != null)
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);

            // Returns null rather than an empty Criteria when nothing was added, for example with
            // null words, null filters and no additional criteria.
            if (!criteria.IsEmpty)
                return criteria;
            return null;
        }

        #endregion

        #region Conflict status
        /// <summary>
        /// Returns the first loaded ConflictStatus for this actor and matter. When none is loaded,
        /// it returns a new unsaved one carrying both ids, which the caller must Save to persist.
        /// </summary>
        public static DataObjects.ConflictStatus GetOrCreateIntervenorConflict(Context context, int actorId, int matterId)
        {
            DataObjects.ConflictStatusCollection conflictStatuses = new DataObjects.ConflictStatusCollection(context);
            Filter.Criteria crit = new Filter.Criteria();
            crit.Add(new Filter.Criterion(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.ActorId, actorId, Filter.Criterion.Operators.Equal), Filter.Criteria.LogicalOperartors.And);
            crit.Add(new Filter.Criterion(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.MatterId, matterId, Filter.Criterion.Operators.Equal), Filter.Criteria.LogicalOperartors.And);
            conflictStatuses.Load(crit);
            if (conflictStatuses.Count == 0)
            {
                return new DataObjects.ConflictStatus(context) { ActorId = actorId, MatterId = matterId };
            }
            return conflictStatuses.First();
        }
        /// <summary>
        /// Sets state on the conflict status of each link between actorId and the given matters,
        /// creating statuses that do not exist yet. Matters the actor is not linked to are skipped.
        /// Saving stops at the first failure and returns that status, and statuses saved before it
        /// stay saved. With no matching link the result is Success.
        /// </summary>
        public static DataObjects.Status ApplyConflictStatusToAll(Context context, 
            DataObjects.ConflictStatusState state, int actorId, int[] matterIds)
        {
            DataObjects.IndexedMatterActorCollection matterActors = new DataObjects.IndexedMatterActorCollection(context);
            Filter.Criteria crit = new Filter.Criteria();
            crit.Add(new Filter.Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.MatterId, matterIds, Filter.Criterion.Operators.In), Filter.Criteria.LogicalOperartors.And);
            crit.Add(new Filter.Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.ActorId, actorId, Filter.Criterion.Operators.Equal), Filter.Criteria.LogicalOperartors.And);
            matterActors.Load(crit);
            DataObjects.Status st = DataObjects.Status.Success;
            foreach (DataObjects.IndexedMatterActor matterActor in matterActors)
            {
                // Each link costs one more query to find its existing status.
                DataObjects.ConflictStatus conflict = GetOrCreateIntervenorConflict(context, matterActor.ActorId, matterActor.MatterId);
                conflict.State = state;
                st = conflict.Save();
                if (st != DataObjects.Status.Success)
                    return st;
            }
            return st;
        }
        #endregion

        #endregion
    }

    #endregion
}
