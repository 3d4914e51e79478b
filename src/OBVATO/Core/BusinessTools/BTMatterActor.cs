/// <summary>
///     Provides tools for manipulating IndexedMattorActor domains.
/// </summary>

using System;
using System.Data;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Builds query criteria for actor/matter report searches, runs counts, paged loads and
    /// filter-value syncs with them, and rebuilds the indexed matter-actor rows by walking matters
    /// in batches. CountRelations, SearchMatterActor and SyncFilters all pass their search words,
    /// filters and extra criteria through BuildCriteria, which yields either one combined criteria
    /// or null. FixIndexedMatterActors pages through matters by ascending id, loads each page's
    /// intervenors, relations and classifications, links them into one object graph, and hands each
    /// matter with its existing indexed rows to IndexedMatterActor.SyncMatter.
    /// GetPreviewActorMatterReport counts one actor's rows and loads the first few, newest activity
    /// first.
    /// </summary>
    public static class BTMatterActor
    {
        /// <summary>
        /// Gets the matter actor count with the specified filters from the database
        /// </summary>
        /// <param name="context"></param>
        /// <param name="filters"></param>
        /// <param name="additionalCritria"></param>
        /// <returns></returns>
        public static long CountRelations(Context context, string[] searchWords = null, ActorMatterReportFilters filters = null, ICriteria additionalCritria = null, bool includeEmployees = false)
        {
            // IncludeEmployees is set on the report before the count runs, in the same way
            // SearchMatterActor sets it before loading.
            var actorMatterReport = new ActorMatterReport(context) {IncludeEmployees = includeEmployees};

            // BuildCriteria returns null when no search word, filter or extra criteria applies,
            // and that null is passed unchanged to QueryCount.
            var criteria = BuildCriteria(searchWords, filters, additionalCritria);

            return actorMatterReport.QueryCount(criteria);
        }

        /// <summary>
        ///     Gets the matter actors with the specified params from the database.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="sortDescriptor">The sort by.</param>
        /// <param name="searchWords">The search words.</param>
        /// <param name="filters">The filters.</param>
        /// <param name="additionalCriteria">The additional critria.</param>
        /// <param name="limit">The limit.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public static ActorMatterReport SearchMatterActor(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, ActorMatterReportFilters filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, uint limit = 0, uint offset = 0, bool includeEmployees = false)
        {
            var actorMatterReport = new ActorMatterReport(context) { IncludeEmployees = includeEmployees };

            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);

            // The sort descriptor is assigned as given, so the default null is also applied.
            actorMatterReport.SortDescriptor = sortDescriptor;
            var status = Status.Success;
            // With an attribute list the report is filled through Query with those attributes;
            // without one, Load is used. Both calls take offset before limit, converted from uint
            // to int.
            if (attributes != null)
            {
                status = actorMatterReport.Query(attributes, criteria, (int)offset, (int)limit);
            }
            else
                status = actorMatterReport.Load(criteria, (int)offset, (int)limit);
            // Any status other than Success makes the method return null, so callers must check
            // for null rather than expect an empty report.
            if (status != Status.Success)
            {
                actorMatterReport = null;
            }

            return actorMatterReport;
        }

        /// <summary>
        ///     Resync the indexed matter actors values list on the filters.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="filters">The filters.</param>
        /// <param name="searchWords">The search words.</param>
        /// <param name="additionalCriteria">The additional criteria.</param>
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true, bool includeEmployees = false)
        {
            var da = new DAActorMatterReport(context.Storage);
            da.IncludeEmployees = includeEmployees;

            // When syncWithSearchWordsOnly is true, which is the default, the filters are left out
            // of the criteria, so only the search words and additional criteria narrow the query.
            // The full filter collection is still passed to BTFilter.SyncFilters as its third
            // argument.
            var criteria = BuildCriteria(searchWords, syncWithSearchWordsOnly?null:filters, additionalCriteria);
            BTFilter.SyncFilters(da, criteria, filters, context);
        }
        /// <summary>
        /// Builds the criteria.
        /// </summary>
        /// <param name="searchWords">The search words.</param>
        /// <param name="filters">The filters.</param>
        /// <param name="additionalCritria">The additional critria.</param>
        /// <returns></returns>
        public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            var criteria = new Criteria();
            if (searchWords != null)
            {
                // Blank and whitespace words are skipped. Each remaining word adds its own group,
                // and the groups are joined with And: for ["smith", "42"], each of the two words
                // must match either the actor name or the matter number.
                foreach (var word in searchWords.Where(x => !String.IsNullOrWhiteSpace(x)))
                {
                    var subCriteria = new Criteria();

                    subCriteria.Add(new Criterion(null, ActorMatterReportAttributes.ActorName, word, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
                    // The Or on this Add joins the matter-number Like test to the actor-name test
                    // inside this word's group.
                    subCriteria.Add(new Criterion(null, ActorMatterReportAttributes.MatterNumber, word, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);

                    criteria.Add(subCriteria, Criteria.LogicalOperartors.And);
                }
            }
            if (filters != null)
            {
                // The filters are converted with ToCriteria and must hold in addition to every
                // search-word group.
                criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            // An empty result becomes null. For example, only blank words, no filters and no extra
            // criteria give null.
            if (!criteria.IsEmpty)
            {
                return criteria;
            }
            else
                return null;

        }

        /// <summary>
        /// Fixes the indexed matter actors.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="progress">The progress.</param>
        public static void FixIndexedMatterActors(Context context, IJCProgress progress)
        {
            // The value 999 sets both the page size and the offset step between batches.
            uint _batchSize = 999;

            if (progress != null)
            {
                progress.Reset(CoreStrings.StepAppOptimization);
                progress.IncrementValue(null, "Mise à jour des relations acteurs/dossiers indexées..");
            }

            var matters = new MatterCollection(context); 

            // The total matter count sets the progress maximum and decides how many batches run.
            var matterCount = matters.QueryCount(null);

            if (progress != null)
            {
                progress.Value = 0;
                progress.Maximum = matterCount;
            }


            // For example, 1998 matters give 1998 / 999 + 1 = 3 batches. The third page is empty
            // and is skipped by the Count check. Zero matters give one empty batch.
            var batches = (int)(matterCount / _batchSize) + 1;
            for (var i = 0; i < batches; i++)
            {
                // A new collection is created for each batch and sorted by ascending id, so
                // successive offsets step through one fixed order.
                matters = new MatterCollection(context);
                matters.SortDescriptor.Add(MatterEntity.Matter, StandardAttributes.Id, SortOrder.Ascending);
                matters.Load((uint)i * _batchSize, _batchSize);

                if (matters.Count > 0)
                {
                    // Intervenors are loaded first, then their classifications, items and
                    // definitions. These are then assigned back up the chain, so every intervenor
                    // carries complete classification data.
                    var intervenors = matters.LoadRelatedIntervenors();
                    var intervenorClassifications = intervenors.LoadRelatedClassifications();
                    var classificationItems = intervenorClassifications.LoadRelatedClassificationItems();
                    var classificationDefs = classificationItems.LoadRelatedClassificationDefs();
                    classificationItems.AssignClassificationDefs(classificationDefs);
                    intervenorClassifications.AssignClassificationItems(classificationItems);
                    intervenors.AssignClassifications(intervenorClassifications);

                    // The same loading chain is repeated for the intervenors' relations, reusing
                    // the classification variables. The relations are then attached to the
                    // intervenors, and the intervenors to the matters.
                    var intervenorRelations = intervenors.LoadRelatedRelations();
                    intervenorClassifications = intervenorRelations.LoadRelatedClassifications();
                    classificationItems = intervenorClassifications.LoadRelatedClassificationItems();
                    classificationDefs = classificationItems.LoadRelatedClassificationDefs();
                    classificationItems.AssignClassificationDefs(classificationDefs);
                    intervenorClassifications.AssignClassificationItems(classificationItems);
                    intervenorRelations.AssignClassifications(intervenorClassifications);
                    intervenors.AssignRelations(intervenorRelations);

                    matters.AssignIntervenors(intervenors);


                    var existingMatterActors =
                        new IndexedMatterActorCollection(context);
                    // The existing indexed rows for the whole batch are fetched in one query,
                    // using an In test on the batch's matter ids.
                    existingMatterActors.Load(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.MatterId, matters.Select(x => x.Id).ToArray(), Criterion.Operators.In));

                    // Rows are grouped by MatterId and keyed by that id, so each matter in the
                    // batch has at most one group.
                    var groupedMatterActors = existingMatterActors.GroupBy(x => x.MatterId).ToDictionary(x => x.Key);
 



                    foreach (var matter in matters)
                    {
                        IGrouping<int, IndexedMatterActor> matchingGroup = null;

                        // A matter without indexed rows is given an empty collection instead, so
                        // SyncMatter starts from no existing rows. The third argument is null in
                        // both branches.
                        if (groupedMatterActors.TryGetValue(matter.Id, out matchingGroup))
                        {
                            IndexedMatterActor.SyncMatter(matter, context, null, matchingGroup);
                        }
                        else
                        {

                            IndexedMatterActor.SyncMatter(matter, context, null, new IndexedMatterActorCollection(context));

                        }

                        if (progress != null)
                        {
                            // Progress advances once per matter synced, so it reaches matterCount
                            // when the count has not changed while the batches run.
                            progress.Value++;
                        }
                    }



                }

            }
        }

        /// <summary>
        /// Gets the preview actor matter report.
        /// </summary>
        /// <param name="actorId">The actor identifier.</param>
        /// <param name="maxItems">The max items.</param>
        /// <param name="context">The context.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public static ActorMatterReport GetPreviewActorMatterReport(int actorId, int maxItems, Context context, out long count)
        {
            // The out parameter is assigned first because C# requires it to be set before the
            // method returns.
            count = 0;
            var greffierClassificationItem = BTClassification.GetClassificationItemBySystemId((int) MatterStatuses.AmC,
                    ClassificationSystemIds.MatterStatus, context);

            var actorMatterReport = new ActorMatterReport(context);

            var sortDescriptor = new SortDescriptor();
            // Rows are sorted by last activity date descending, with missing dates last. Matter id
            // descending then orders rows whose dates are equal or missing.
            sortDescriptor.Add(null, ActorMatterReportAttributes.LastActivityDate, SortOrder.Descending, SortNullOptions.NullsLast);
            sortDescriptor.Add(null, ActorMatterReportAttributes.MatterId, SortOrder.Descending, SortNullOptions.NullsLast);
            actorMatterReport.SortDescriptor = sortDescriptor;
            var filterCriteria = new Criteria();
            filterCriteria.Add(new Criterion(null,
                ActorMatterReportAttributes.ActorId, actorId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);


            // The count covers all of the actor's rows, while Load keeps at most maxItems rows
            // from offset 0. The returned count can therefore exceed the number of rows in the
            // report.
            count = actorMatterReport.QueryCount(filterCriteria);

            actorMatterReport.Load(filterCriteria,0, maxItems);

            return actorMatterReport;
        }
    }

}
