/*
 * Static helpers for external outlays: listing, counting and filtering them through an indexed
 * report, rebuilding their index, importing outlays from an outside source, turning an outlay into
 * an activity, and bulk unlinking or deactivating them. Every query path first runs BuildCriteria,
 * which ANDs the search words, the filter collection and any extra criteria into one criteria
 * object, or null when none apply. Import and activity creation both turn a matter number into a
 * matter id with the same case-insensitive lookup, and keep the results in a dictionary. Bulk
 * changes load the outlays by id and then save each one inside a storage transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessTools
{
    public static class BTExternalOutlay
    {
        #region Querying

        /// <summary>
        /// The report is filled through Query with only the requested attributes when some are
        /// given, and through a full Load otherwise. Any status other than Success makes the method
        /// return null instead of a partly filled report, so callers must check for null.
        /// </summary>
        public static ExternalOutlayReport GetIndexedExternalOutlayList(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            var collection = new ExternalOutlayReport(context);

            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            collection.SortDescriptor = sortDescriptor;

            var status = Status.Success;
            if (attributes != null)
            {
                status = collection.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = collection.Load(criteria, offset, limit);
            }

            if (status != Status.Success)
            {
                collection = null;
            }

            return collection;
        }

        /// <summary>
        /// Uses the same criteria as the list query, so the ids line up with the rows a caller
        /// would list for the same search, filters and sort.
        /// </summary>
        public static List<int> GetExternalOutlayIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            var collection = new ExternalOutlayReport(context);
            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            collection.SortDescriptor = sortDescriptor;
            return collection.GetIds(IndexedDataEntity.ExternalOutlay, idAttribute, null, criteria);
        }

        /// <summary>
        /// Builds the same criteria as the list query but sets no sort, since only the number of
        /// matches is needed.
        /// </summary>
        public static long GetExternalOutlayCount(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            var collection = new ExternalOutlayReport(context);
            var criteria = BuildCriteria(searchWords, filters, additionalCritria);

            return collection.QueryCount(criteria);
        }

        #endregion Querying

        #region Filters

        public static ExternalOutlayReportFilters CreateFilters(Context context)
        {
            var filters = new ExternalOutlayReportFilters(context);
            filters.Initialize(true);
            return filters;
        }

        /// <summary>
        /// When the permission check fails, the filters are left exactly as passed. With
        /// syncWithSearchWordsOnly at its default of true, the filters are kept out of the
        /// criteria, so their values are synced against the search words and additional criteria
        /// alone.
        /// </summary>
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            if (PermissionManager.Instance.CouldHaveAccess(typeof(IndexedExternalOutlay), BTFeaturePermission.Actions.Read, context))
            {
                var da = new DAExternalOutlayReport(context.Storage);
                var criteria = BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
                BTFilter.SyncFilters(da, criteria, filters, context);
            }
        }

        /// <summary>
        /// Each non-blank word becomes its own nested Similar criterion on the search string, ANDed
        /// with the rest, so a row must match every word. For example, ["tax", " ", "fee"] yields
        /// two word criteria, because the blank entry is skipped. Returns null rather than an empty
        /// criteria when nothing was added.
        /// </summary>
        public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            var criteria = new Criteria();
            if (searchWords != null)
            {
                foreach (var word in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    var sCriteria = new Criteria();
                    sCriteria.Add(new Criterion(IndexedDataEntity.ExternalOutlay, StandardIndexedAttributes.SearchString, word, Criterion.Operators.Similar), Criteria.LogicalOperartors.And);
                    criteria.Add(sCriteria, Criteria.LogicalOperartors.And);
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

            if (!criteria.IsEmpty)
                return criteria;

            return null;
        }

        #endregion Filters

        #region Indexing

        public static Status DeleteExternalOutlayIndexes(Context context)
        {
            var da = new DAIndexedExternalOutlay(context.Storage);
            return da.DeleteIndexes();
        }

        public static Status CreateExternalOutlayIndexes(Context context)
        {
            var da = new DAIndexedExternalOutlay(context.Storage);
            return da.CreateIndexes();
        }

        /// <summary>
        /// Index deletion runs first. If it fails, its status is returned and nothing is rebuilt.
        /// Otherwise every outlay is read in pages, its indexed record is synced, and the indexes
        /// are created again. The status returned comes from that final index creation.
        /// </summary>
        public static Status FixIndexedExternalOutlay(Context context, IJCProgress progress)
        {
            var rt = Status.Success;
            rt = DeleteExternalOutlayIndexes(context);
            if (rt == Status.Success)
            {
                uint chunk = 999;
                if (progress != null)
                {
                    progress.Reset(CoreStrings.StepAppOptimization);
                    progress.IncrementValue(null, "Mise à jour des débours externes indexées..");
                }

                var dageoutlay = new ExternalOutlayCollection(context);
                var count = dageoutlay.QueryCount(null);

                if (progress != null)
                {
                    progress.Value = 0;
                    progress.Maximum = count;
                }

                // One page is added past the integer quotient. For count 2500, chunks is 2 + 1 =
                // 3, with offsets 0, 999 and 1998. For count 1998 the third page is empty, which
                // only costs one extra load.
                var chunks = (int)(count / chunk) + 1;
                for (var i = 0; i < chunks; i++)
                {
                    // Sorting by ascending id keeps the offset paging stable, so a record is not
                    // skipped or repeated between pages.
                    var da = new ExternalOutlayCollection(context)
                    {
                        SortDescriptor =
                        {
                            { EventEntity.ExternalOutlay, StandardAttributes.Id, SortOrder.Ascending }
                        }
                    };
                    da.Load((uint)i * chunk, chunk);

                    foreach (var eout in da)
                    {
                        // When the creator yields nothing for this id, a fresh indexed record is
                        // built, so each outlay ends up with an index entry after SyncFrom.
                        var ieout = IndexedExternalOutlayCreator.Instance.Create(eout.Id, context) ?? new IndexedExternalOutlay(context);
                        ieout.SyncFrom(eout);
                        if (progress != null)
                        {
                            progress.Value++;
                        }
                    }
                }

                rt = CreateExternalOutlayIndexes(context);
            }

            return rt;
        }

        #endregion Indexing

        /// <summary>
        /// Returns Success for a null or empty sequence. Processing stops at the first save that
        /// fails, and that status is returned, so outlays later in the sequence are not saved.
        /// </summary>
        public static Status SynchronizeExternalOutlays(Context context, IEnumerable<ExternalOutlay> externalOutlays)
        {
            var ret = Status.Success;
            if (externalOutlays != null)
            {
                var mnos = new Dictionary<string, int>();
                foreach (var eout in externalOutlays)
                {
                    // A match on external id plus source brings over the stored id, matter and
                    // activity, so a re-imported outlay keeps its existing links instead of being
                    // saved as a new row.
                    var curr = GetExistingExternalOutlay(context, eout.ExternalId, eout.Source);
                    if (curr != null)
                    {
                        eout.Id = curr.Id;
                        eout.MatterId = curr.MatterId;
                        eout.ActivityId = curr.ActivityId;
                    }

                    if (eout.MatterId == 0)
                    {
                        // mnos keeps matter lookups for the whole batch, so each distinct matter
                        // number is resolved at most once.
                        if (mnos.TryGetValue(eout.MatterNumber, out var id))
                        {
                            eout.MatterId = id;
                        }
                        else
                        {
                            var matters = new IndexedMatterCollection(context, null);
                            var ids = matters.GetIds(StandardAttributes.Id, new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, eout.MatterNumber, Criterion.Operators.EqualIgnoreCase), true);
                            if (ids != null && ids.Count > 0)
                            {
                                eout.MatterId = ids[0];
                                mnos[eout.MatterNumber] = eout.MatterId;
                            }
                            else
                            {
                                // Caching a miss as 0 stops an unknown matter number from being
                                // queried again for later outlays in the same batch.
                                mnos[eout.MatterNumber] = 0;
                            }
                        }
                    }

                    // Any outlay holding an id, whether matched above or already set by the
                    // caller, is marked as not new before Save.
                    if (eout.Id != 0)
                    {
                        eout.IsNew = false;
                    }

                    ret = eout.Save();
                    if (ret != Status.Success)
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns null when either key is null or empty, or when nothing matches. Only the id,
        /// matter id and activity id are queried, and the first row is used if several match.
        /// </summary>
        private static IndexedExternalOutlay GetExistingExternalOutlay(Context context, string externalId, string source)
        {
            if (!string.IsNullOrEmpty(externalId) && !string.IsNullOrEmpty(source))
            {
                var pers = new IndexedExternalOutlayCollection(context, null);
                var criteria = new Criteria();
                criteria.Add(new Criterion(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.ExternalId, externalId), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.Source, source), Criteria.LogicalOperartors.And);
                pers.Query(new Enum[] { StandardAttributes.Id, IndexedExternalOutlayAttributes.MatterId, IndexedExternalOutlayAttributes.ActivityId }, criteria);
                if (pers.Count > 0)
                {
                    return pers[0] as IndexedExternalOutlay;
                }
            }

            return null;
        }

        /// <summary>
        /// true keeps only active outlays (Inactive == false), false keeps only inactive ones, and
        /// null adds no condition. Unlike BuildCriteria, this returns an empty Criteria rather than
        /// null when there is nothing to add.
        /// </summary>
        public static ICriteria BuildIndexedExternalOutlayPresetCriteria(ICriteria presetCriteria, bool? showFilterActive, Context context)
        {
            var retCriteria = new Criteria();
            if (presetCriteria != null)
                retCriteria.Add(presetCriteria, Criteria.LogicalOperartors.And);

            if (showFilterActive.HasValue)
            {
                if (showFilterActive.Value)
                    retCriteria.Add(new Criterion(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.Inactive, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                else
                    retCriteria.Add(new Criterion(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.Inactive, true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }

            return retCriteria;
        }

        /// <summary>
        /// The activity is built but not saved; the caller must save it. matterNumberDictionary
        /// belongs to the caller and is updated in place. Unlike the import path, a failed lookup
        /// is not cached here, so an unknown matter number is queried again for every outlay that
        /// carries it.
        /// </summary>
        public static Activity CreateActivityFromExternalOutlay(ExternalOutlay externalOutlay, ActivityCodeMapping codeMapping, Dictionary<string, int> matterNumberDictionary)
        {
            var context = externalOutlay.Context;
            var activity = new Activity(context);

            if (externalOutlay.MatterId == 0)
            {
                if (matterNumberDictionary.TryGetValue(externalOutlay.MatterNumber, out var id))
                {
                    activity.MatterId = id;
                }
                else
                {
                    var matters = new IndexedMatterCollection(context, null);
                    var ids = matters.GetIds(StandardAttributes.Id, new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, externalOutlay.MatterNumber, Criterion.Operators.EqualIgnoreCase), true);
                    if (ids != null && ids.Count > 0)
                    {
                        activity.MatterId = ids[0];
                        matterNumberDictionary[externalOutlay.MatterNumber] = activity.MatterId;
                    }
                }
            }
            else
            {
                activity.MatterId = externalOutlay.MatterId;
            }
            // The first mapping item whose target code equals the outlay's activity code, ignoring
            // case, wins. Items with a null target code or code are skipped.
            var mappingItem = codeMapping.Items.FirstOrDefault(x => x.TargetCode != null && x.TargetCode.Code != null && x.TargetCode.Code.Equals(externalOutlay.ActivityCode, StringComparison.InvariantCultureIgnoreCase));
            if (mappingItem != null)
            {
                if (mappingItem.ActivityDefinitionId.HasValue)
                {
                    activity.DefinitionId = mappingItem.ActivityDefinitionId.Value;
                }

                if (mappingItem.UseDefinitionDescription && mappingItem.TargetCode != null && mappingItem.TargetCode.Description != null)
                {
                    activity.Description = mappingItem.TargetCode.Description.Value;
                }
            }

            // A description from the mapping takes precedence. The definition's own description is
            // used only when the mapping gave none.
            if (string.IsNullOrEmpty(activity.Description) && activity.Definition != null && activity.Definition.Description != null)
            {
                activity.Description = activity.Definition.Description.Value;
            }

            activity.Quantity = externalOutlay.Quantity;
            activity.UnitPrice = externalOutlay.Price;
            activity.Amount = externalOutlay.Amount;

            // An outlay without an occurrence date gets the current local time, and the note below
            // reuses that same start time.
            activity.StartTime = externalOutlay.OccurredOn ?? DateTime.Now;

            activity.Notes.Add(new Note(context) { Date = activity.StartTime, Value = externalOutlay.Note });
            // The activity is created without classifications, so the obligatory classification
            // rule is turned off for it.
            activity.Classifications.DisableObligatoryRule = true;
            activity.ActivityState = BTActivity.GetDefaultStatusClassification(context, ActivityStatusIds.Done);

            return activity;
        }

        /// <summary>
        /// NotFound is returned when loading fails or none of the ids exist. Only outlays still
        /// linked to a matter are cleared and saved, so a set that is already fully unlinked
        /// returns Success without any save.
        /// </summary>
        public static Status Unlinks(int[] ids, Context context)
        {
            var outlays = new ExternalOutlayCollection(context);
            if (outlays.Load(new Criterion(EventEntity.ExternalOutlay, StandardAttributes.Id, ids, Criterion.Operators.In)) != Status.Success || outlays.Count == 0)
            {
                return Status.NotFound;
            }

            return context.Storage.Transaction(() =>
            {
                var status = Status.Success;
                foreach (var item in outlays.Where(x => x.MatterId != 0))
                {
                    item.MatterId = 0;
                    // The first failing save's status is returned.
                    status = item.Save();
                    if (status != Status.Success)
                    {
                        return status;
                    }
                }

                return status;
            }, true, false);
        }

        /// <summary>
        /// Every loaded outlay is marked inactive and saved, including ones already inactive.
        /// NotFound is returned when loading fails or none of the ids exist.
        /// </summary>
        public static Status Desactivate(int[] ids, Context context)
        {
            var outlays = new ExternalOutlayCollection(context);
            if (outlays.Load(new Criterion(EventEntity.ExternalOutlay, StandardAttributes.Id, ids, Criterion.Operators.In)) != Status.Success || outlays.Count == 0)
            {
                return Status.NotFound;
            }

            return context.Storage.Transaction(() =>
            {
                var status = Status.Success;
                foreach (var item in outlays)
                {
                    item.Inactive = true;
                    status = item.Save();
                    if (status != Status.Success)
                    {
                        return status;
                    }
                }

                return status;
            }, true, false);
        }
    }
}
