using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessTools
{
    public static class BTPlanning
    {
        #region UC_SEARCH

        public static ICriteria GetIndexedPlanningAdditionalCriteria(int[] matterIds, bool? isComplete)
        {
            Criteria criteria = new Criteria();

            if ((matterIds != null) && (matterIds.Length > 0))
            {
                // A single matter uses an equality criterion rather than In with one value.
                if (matterIds.Length > 1)
                {
                    criteria.Add(new Criterion(IndexedDataEntity.Planning, IndexedPlanningAttributes.MatterId,
                        matterIds, Filter.Criterion.Operators.In), Filter.Criteria.LogicalOperartors.And);
                }
                else
                {
                    criteria.Add(new Criterion(IndexedDataEntity.Planning, IndexedPlanningAttributes.MatterId,
                        matterIds[0]), Filter.Criteria.LogicalOperartors.And);
                }
            }

            // Les planifications achevées
            if (isComplete.HasValue)
            {
                criteria.Add(new Criterion(IndexedDataEntity.Planning, IndexedPlanningAttributes.IsCompleted,
                    isComplete.Value), Filter.Criteria.LogicalOperartors.And);
            }

            // An empty criteria is returned as null, so callers can tell that no restriction
            // applies.
            if (criteria.IsEmpty)
            {
                return null;
            }

            return criteria;
        }

        public static ICriteria GetIndexedPlanningAdditionalCriteria(ICriteria presetCriteria, bool? showFilterActive)
        {
            // With no active-filter choice the preset is returned unchanged, possibly null.
            if (showFilterActive != null)
            {
                Criteria criteria = new Criteria();

                if (presetCriteria != null)
                {
                    criteria.Add(presetCriteria, Filter.Criteria.LogicalOperartors.And);
                }

                // Les planifications achevées
                criteria.Add(new Criterion(IndexedDataEntity.Planning, IndexedPlanningAttributes.IsCompleted,
                    !showFilterActive.Value), Filter.Criteria.LogicalOperartors.And);

                return criteria;
            }

            return presetCriteria;
        }

        /// <summary>
        /// Searches within indexed plannings
        /// </summary>
        /// <param name="context">The search context</param>
        /// <param name="sortDescriptor">The sort descriptor</param>
        /// <param name="searchWords">The searched words</param>
        /// <param name="filters">The filters</param>
        /// <param name="additionalCriteria">The additional criteria</param>
        /// <param name="attributes">The retrieved attributes. If null, the default attributes of indexed plannings will be retrieved</param>
        /// <param name="limit">The maximum number of results. 0 = no limit</param>
        /// <param name="offset">The number of first results not being returned</param>
        /// <returns></returns>
        public static IndexedPlanningCollection SearchPlannings(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null,
                        IndexedPlanningFilters filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, uint limit = 0, uint offset = 0)
        {
            IndexedPlanningCollection indexedPlannings = new IndexedPlanningCollection(context, searchWords);

            Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);

            indexedPlannings.SortDescriptor = sortDescriptor;
            Status status = Status.Success;

            if (attributes != null)
            {
                // Query fetches only the requested attributes; Load fetches the default set.
                // Offset and limit are passed in that order, and a limit of 0 means no limit.
                status = indexedPlannings.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = indexedPlannings.Load(criteria, offset, limit);
            }
            // Any failure yields null rather than a partial collection.
            if (status != Status.Success)
            {
                indexedPlannings = null;
            }
            return indexedPlannings;
        }

        /// <summary>
        /// Searches IDs within indexed plannings using an attribute as the target ID attribute
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sortDescriptor"></param>
        /// <param name="searchWords"></param>
        /// <param name="filters"></param>
        /// <param name="additionalCriteria"></param>
        /// <param name="idAttribute">The target ID attribute</param>
        /// <returns></returns>
        public static List<int> SearchPlanningIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null,
                        IndexedPlanningFilters filters = null, ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            IndexedPlanningCollection indexedPlannings = new IndexedPlanningCollection(context, searchWords);

            Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            indexedPlannings.SortDescriptor = sortDescriptor;
            return indexedPlannings.GetIds(idAttribute, criteria);
        }

        /// <summary>
        /// Counts the number of indexed plannings matching the search criteria
        /// </summary>
        /// <param name="context"></param>
        /// <param name="searchWords"></param>
        /// <param name="filters"></param>
        /// <param name="additionalCritria"></param>
        /// <returns></returns>
        public static long CountPlannings(Context context, string[] searchWords = null,
                        IndexedPlanningFilters filters = null, ICriteria additionalCritria = null)
        {
            IndexedPlanningCollection indexedPlannings = new IndexedPlanningCollection(context, searchWords);

            Criteria criteria = BuildCriteria(searchWords, filters, additionalCritria);
            return indexedPlannings.QueryCount(criteria);
        }

        /// <summary>
        /// Creates a new empty IndexedPlanningsFilters and initialize it
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static IndexedPlanningFilters CreateFilters(Context context)
        {
            var filters = new IndexedPlanningFilters(context);
            filters.Initialize(true);
            return filters;
        }

        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // Filters are left untouched when the user could not read indexed plannings at all.
            if (PermissionManager.Instance.CouldHaveAccess(typeof(IndexedPlanning), BTFeaturePermission.Actions.Read, context))
            {
                DataAccess.DataAccessBase da = new DataAccess.DAIndexedPlanning(context.Storage);
                // By default the filter values are counted against the words and extra criteria
                // only, without the filters themselves.
                Criteria criteria = BuildCriteria(searchWords, syncWithSearchWordsOnly?null:filters, additionalCriteria);
                BTFilter.SyncFilters(typeof(IndexedPlanning), da, criteria, filters, context);
            }
        }

        /// <summary>
        /// Builds and returns the Criteria applying to search words, selected filters and other criteria.
        /// If there is no criteria to apply, null is returned.
        /// </summary>
        /// <param name="searchWords">The searched words</param>
        /// <param name="filters">The filters</param>
        /// <param name="additionalCritria">The additional criteria</param>
        /// <returns></returns>
        public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria criteria = new Criteria();

            // Mots recherchés
            if (searchWords != null)
            {
                // Blank or whitespace words are skipped, so a search made only of blanks adds no
                // word criterion.
                foreach (var searchWord in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    Criteria searchWordCriteria = new Criteria();
                    // Each word matches when it is similar to the planning search string, or like
                    // the matter number, or like an actor name; separate words are ANDed together.
                    searchWordCriteria.Add(new Filter.Criterion(IndexedDataEntity.Planning,
                        StandardIndexedAttributes.SearchString, searchWord, Filter.Criterion.Operators.Similar),
                        Filter.Criteria.LogicalOperartors.And);

                    searchWordCriteria.Add(new Filter.Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, searchWord,
                        Filter.Criterion.Operators.Like), Filter.Criteria.LogicalOperartors.Or);

                    searchWordCriteria.Add(new Filter.Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, searchWord,
                        Filter.Criterion.Operators.Like), Filter.Criteria.LogicalOperartors.Or);

                    criteria.Add(searchWordCriteria, Filter.Criteria.LogicalOperartors.And);
                }
            }

            // Les filtres
            if (filters != null)
            {
                criteria.Add(filters.ToCriteria(), Filter.Criteria.LogicalOperartors.And);
            }

            // Les critères supplémentaires
            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Filter.Criteria.LogicalOperartors.And);
            }

            // Null means no restriction at all, for example with no words, filters or extra
            // criteria.
            if (criteria.IsEmpty)
            {
                return null;
            }

            return criteria;
        }

        /// <summary>
        /// Deletes all indexes included within indexed plannings database
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static Status DeletePlanningIndexes(Context context)
        {
            var daIndexPlannings = new DataAccess.DAIndexedPlanning(context.Storage);
            return daIndexPlannings.DeleteIndexes();
        }

        /// <summary>
        /// Creates all indexes included within indexed plannings database
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static Status CreatePlanningIndexes(Context context)
        {
            var daIndexPlannings = new DataAccess.DAIndexedPlanning(context.Storage);
            return daIndexPlannings.CreateIndexes();
        }

        /// <summary>
        /// Fixes all indexes (deletes then rebuilds) concerning indexed plannings
        /// </summary>
        /// <param name="context"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public static Status FixIndexedPlannings(Context context, IJCProgress progress)
        {
            Status status = Status.Success;

            // Indexes are dropped before the bulk sync and recreated only at the end, so each row
            // is written without index upkeep; if the deletion fails, nothing is rebuilt and that
            // status is returned.
            status = DeletePlanningIndexes(context);

            if (status == Status.Success)
            {
                int step = 999;
                if (progress != null)
                {
                    progress.Reset(CoreStrings.StepAppOptimization);
                    progress.IncrementValue(null, "Mise à jour des planifications indexées..");
                }

                PlanningCollection plannings = new PlanningCollection(context);
                long totalCount = plannings.QueryCount();
                if (progress != null)
                {
                    progress.Value = 0;
                    progress.Maximum = totalCount;
                }

                // Paged rebuild in batches of 999 rows; the +1 adds a final partial batch.
                // Example: 2500 plannings give 2 + 1 = 3 passes at offsets 0, 999 and 1998; an
                // exact multiple such as 1998 still runs one extra pass that loads nothing.
                int queryCount = ((int)(totalCount / step)) + 1;
                Enum[] attributes = { StandardAttributes.Id, ActivityAttributes.EndTime, ActivityAttributes.IsCompleted };
                for (int i = 0; i < queryCount; i++)
                {
                    PlanningCollection fpPlannings = new PlanningCollection(context);
                    {
                        // A stable ascending sort on Id keeps the offset paging from skipping or
                        // repeating plannings between batches.
                        fpPlannings.SortDescriptor.Add(EventEntity.Planning, StandardAttributes.Id, SortOrder.Ascending);
                    }
                    fpPlannings.Load((uint)(i * step), (uint)step);
                    // Only Id, EndTime and IsCompleted of the activities are loaded, which is what
                    // the indexed planning is synced from here.
                    ActivityCollection fpAllActivities = fpPlannings.LoadActivities(attributes);
                    fpPlannings.AssignActivities(fpAllActivities);
                    foreach (var fp in fpPlannings)
                    {
                        // Reuses the existing indexed row for this planning when one exists,
                        // otherwise starts a new one, so a rebuild updates rows rather than
                        // duplicating them.
                        var indexedPlanning = Singleton<IndexedPlanningCreator>.Instance.Create(fp.Id, context) ?? new IndexedPlanning(context);
                        indexedPlanning.SyncFrom(fp);
                        if (progress != null)
                        {
                            progress.Value++;
                        }
                    }

                }

                // Runs only after every batch has been synced; a failure here is the status
                // returned even though the data was already written.
                status = CreatePlanningIndexes(context);
            }

            return status;
        }

        /// <summary>
        /// Saves the given planning for multiple matters (1 planning per matter).
        /// If matters is null or empty, the planning is saved without changing the matter of its activities
        /// </summary>
        /// <param name="planning"></param>
        /// <param name="matters"></param>
        /// <param name="context"></param>
        public static Status SavePlanningToMultipleMatters(Planning planning, Matter[] matters, Context context, Action<Status, Planning> OnPlanningSaved = null)
        {
            // Dans le cas d'une planification existante la fonctionalité
            // dupliquer d'une autre dossier n'est pas accessible, donc
            // on sauvegarde directement la planification.
            bool isNew = planning.IsNew;
            // Everything runs in one storage transaction, so a failed copy for any later matter
            // stops the loop and its status is what the transaction receives.
            return context.Storage.Transaction(delegate ()
                {
                    Status status = Status.Success;
                    // Pour chaque activité de la planification, setter son dossier au premier
                    // dossier sélectionné (on copiera les activités pour les autes dossiers)
                    if ((matters != null) && (matters.Length > 0))
                    {
                        foreach (var activity in planning.Activities)
                        {
                            // Every activity is moved to the first matter before saving; the other
                            // matters get copies afterwards. With a null or empty array the
                            // activities keep their current matter.
                            activity.Matter = matters[0];
                        }
                    }
                    // Sauvegarde de la planification pour le premier dossier
                    status = planning.Save();
                    // The callback fires for every save attempt, failed ones included, before the
                    // status is checked.
                    OnPlanningSaved?.Invoke(status, planning);
                    // S'il s'agit d'une nouvelle planification et que la sauvegarde va bien
                    // et que plusieurs dossiers ont été sélectionnés
                    if (isNew && (status == Status.Success) && (matters != null) && (matters.Length > 1))
                    {
                        // Pour chaque dossier sélectionné, sauf le premier.
                        for (int i = 0; i < matters.Length; i++)
                        {
                            if (i != 0)
                            {
                                // On crée une nouvelle planification identique à celle qu'on vient de dupliquer
                                Planning duplicatedPlanning = CopyPlanning(planning, matters[i], context);
                                // On la sauvegarde, s'il y a une erreur, on stop le processus
                                status = duplicatedPlanning.Save();
                                OnPlanningSaved?.Invoke(status, duplicatedPlanning);
                                if (status != Status.Success)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    return status;
                }, true, false);
        }

        private static Planning CopyPlanning(Planning planning, Matter matter, Context context)
        {
            // Only the name, reference date, signature and template are carried over besides the
            // matter; the Id is not copied, so the result is a separate new planning.
            Planning copiedPlanning = new Planning(context);
            copiedPlanning.Name = planning.Name;
            copiedPlanning.ReferenceDate = planning.ReferenceDate;
            copiedPlanning.Signed = planning.Signed;
            copiedPlanning.TemplateId = planning.TemplateId;
            copiedPlanning.Matter = matter;

            foreach (Activity activity in planning.Activities)
            {
                Activity copiedActivity = activity.Clone();
                copiedActivity.Matter = matter;
                copiedPlanning.Activities.Add(copiedActivity);
            }

            return copiedPlanning;
        }

        /// <summary>
        /// Change dynamiquement le dossier lié à la planification sélectionnée en paramètre
        /// </summary>
        /// <param name="planningId"></param>
        /// <param name="newMatter"></param>
        /// <returns></returns>
        public static Status ChangePlanningMatter(int planningId, Matter newMatter)
        {
            // newMatter must not be null, because its context is used to load the planning.
            return ChangePlanningMatter(Singleton<PlanningCreator>.Instance.Create(planningId, newMatter.Context), newMatter);
        }

        /// <summary>
        /// Change dynamiquement le dossier lié à la planification sélectionnée en paramètre
        /// </summary>
        /// <param name="planning"></param>
        /// <param name="newMatter"></param>
        /// <returns></returns>
        public static Status ChangePlanningMatter(Planning planning, Matter newMatter)
        {
            Status status = Status.Success;

            if (planning != null)
            {
                // The planning's matter is set before the activities are changed, but on an
                // activity failure the method returns before Save, so the planning itself is not
                // persisted.
                planning.Matter = newMatter;

                // Modification des dossiers associés aux activités de la planification
                foreach (Activity activity in planning.Activities)
                {
                    status = BTActivity.ChangeActivityMatter(activity, newMatter);
                    if (status != Status.Success)
                    {
                        return status;
                    }
                }

                // Sauvegarde et actualisation de la planification
                status = planning.Save();
            }

            return status;
        }

        /// <summary>
        /// Permet de créer une nouvelle planification basée sur l'activité fournie
        /// </summary>
        /// <param name="context">Le contexte</param>
        /// <param name="activityId">L'identifiant de l'activité 'mère'</param>
        /// <returns>Si la planification a pu être créée ou non</returns>
        public static Status CreatePlanningFromActivity(Context context, int activityId, out int createdPlanningId)
        {
            Planning planning = new Planning(context);
            var activity = Singleton<ActivityCreator>.Instance.Create(activityId, context);

            // The activity must exist, since its matter, description and start time are read
            // straight away.
            planning.MatterId = activity.MatterId;
            planning.Name = activity.Description;
            planning.ReferenceDate = activity.StartTime;

            planning.Activities.Add(activity);
            // The existing activity is forced dirty and changed so the planning save writes it
            // again under its new planning.
            activity.IsDirty = true;
            activity.Tracker.ForceHasChanged();

            Status status = planning.Save();
            // The Id is read after Save whatever the status, so a failed save can still hand back
            // the Id of an unsaved planning.
            createdPlanningId = planning.Id;

            return status;
        }
        #endregion

        #region INDEXED PLANNINGS
        /// <summary>
        /// Builds and returns all indexed planning additional criteria in relation with the active engine.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="presetCriteria">Criteria to which engine criteria will be appended</param>
        /// <returns></returns>
        public static ICriteria GetIndexedPlanningAdditionalCriteria(Context context, ICriteria presetCriteria = null)
        {
            Criteria presetSearchPlanningCriteria = null;
            if (presetCriteria == null)
            {
                presetSearchPlanningCriteria = new Criteria();
            }
            else
            {
                // A preset that is not a concrete Criteria becomes null here and so drops out of
                // the join.
                presetSearchPlanningCriteria = (presetCriteria as Criteria);
            }

            // Matter restrictions
            ICriteria matterRestrictionCriteria = AppendMatterRestrictionCriteria(context);
            // Employee restricted matters permission criteria
            ICriteria employeeRestrictedMattersCriteria = BTMatter.GetEmployeeMatterRestrictionCriteria(context);

            // Not allowed Matter types criteria
            ICriteria notAllowedMatterTypeCriteria = BTMatter.GetNotAllowedIndexedMatterTypeCriteria(context, false, true);

            ICriteria additionalSearchPlanningCriteria = BTCriteria.JoinCriteria(presetSearchPlanningCriteria, matterRestrictionCriteria,
                notAllowedMatterTypeCriteria, employeeRestrictedMattersCriteria);
            // Both null and empty results are returned as null.
            if (additionalSearchPlanningCriteria == null)
            {
                return null;
            }

            if (additionalSearchPlanningCriteria.IsEmpty)
            {
                return null;
            }

            return additionalSearchPlanningCriteria;
        }

        public static ICriteria AppendMatterRestrictionCriteria(Context context)
        {
            DataAccess.StorageAttributesMapper planningMapper = context.Storage.GetAttributesMapping(IndexedDataEntity.Planning);
            DataAccess.StorageAttributesMapper matterMapper = context.Storage.GetAttributesMapping(IndexedDataEntity.Matter);

            // The column names are built as table.column from the storage mapping, so the
            // permission criteria match the SQL column names and not attribute names.
            ICriteria matterRestrictionCriteria = PermissionManager.Instance.AppendAuthorizedMatterActor(
                new Criteria(), context.Storage.TableName(IndexedDataEntity.Planning) + "." + planningMapper.Get(IndexedPlanningAttributes.MatterId),
                context.Storage.TableName(IndexedDataEntity.Matter) + "." + matterMapper.Get(IndexedMatterAttributes.IsRestricted), context);

            ICriteria bureauIdRestrictionCriteria = PermissionManager.Instance.GetBureauIdsRestriction(context,
                context.Storage.TableName(IndexedDataEntity.Matter) + "." + matterMapper.Get(IndexedMatterAttributes.InfoBureauId));

            return BTCriteria.JoinCriteria(matterRestrictionCriteria, bureauIdRestrictionCriteria);
        }
        #endregion

        /// <summary>
        /// Retourne l'identifiant du jeu de jours feriés récupéré depuis la métadonnée d'une planification, ne pouvant être null;
        /// dans le cas où la métadonnée n'est pas définie pour la planification, le jeu de jours feriés est récupéré depuis le modèle auquel la planification est liée
        /// dans le cas où le modèle n'est pas défini pour la planification, le jeu de jours par défaut est récupéré depuis l'instance
        /// </summary>
        /// <param name="planning"></param>
        /// <returns></returns>
        public static int? GetStatutorityHolidayId(Planning planning)
        {
            // An activity with date-calculation metadata wins, and the first such activity is
            // returned. When activities exist but none has this metadata, the template is skipped
            // and the instance default is used.
            if (planning.Activities.Count > 0)
            {
                foreach (var activity in planning.Activities)
                {
                    DataObjects.MetaData metaData = activity.MetaDataCollection.GetMetaData<MetaData.ActivityDateCalculation>();
                    if ((metaData != null)
                        && (metaData.MetaDataObject != null)
                        && ((metaData.MetaDataObject as MetaData.ActivityDateCalculation) != null))
                    {
                        // This can still return null when the metadata carries no holiday set.
                        return (metaData.MetaDataObject as MetaData.ActivityDateCalculation).StatutoryHolidaysId;
                    }
                }
            }
            else if (planning.Template != null)
            {
                // The template is consulted only when the planning has no activities.
                return planning.Template.DefaultStatutoryHolidaysId;
            }

            StatutoryHolidays holidays = BTTimetableTemplate.GetDefaultStatutoryHolidays(planning.Context);
            if (holidays != null)
            {
                return holidays.Id;
            }
            // Null only when no default holiday set is defined either.
            return null;
        }
    }
}
