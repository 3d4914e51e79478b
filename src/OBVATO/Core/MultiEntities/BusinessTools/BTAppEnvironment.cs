/*
 * Looks up application environment records by key or by version, moves an environment to a newer
 * version, and lists the keys of environments that belong to infrastructures other than the
 * current one. Lookups return null on blank input or a failed load instead of throwing.
 * AssignVersion throws only when asked to move to an older version, and it synchronizes the
 * infrastructure copy only after a successful save. The report methods (list, ids, count and
 * filter sync) all build their query through BuildAppEnvReportCriteria, so search words, filters
 * and extra criteria are combined the same way in each.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MultiEntities.utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
    public class BTAppEnvironment
    {
        const string c_EnvironnmentAppEnvKey = "JC_APP_ENV_KEY";

        /// <summary>
        /// Returns null for a blank key, for a failed load and when nothing matches. If several
        /// records share the key, FirstOrDefault returns the first one in the sorted result.
        /// </summary>
        public static AppEnvironment GetByKey(string appEnvKey, Context context)
        {
            if (string.IsNullOrWhiteSpace(appEnvKey))
                return null;

            AppEnvironmentCollection appEnvironments = new AppEnvironmentCollection(context);
            // The sort is set before Load, so the record that FirstOrDefault picks comes from an
            // ordered list.
            appEnvironments.SortDescriptor.Add(MultiEntitiesEnum.AppEnvironment);
            if (appEnvironments.Load(
                new Criterion(MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.AppEnvKey, appEnvKey)) != Status.OK)
            {
                return null;
            }

            return appEnvironments.FirstOrDefault();
        }

        /// <summary>
        /// Works like GetByKey but matches on AppVersion. A null version returns null before any
        /// query runs.
        /// </summary>
        public static AppEnvironment GetByVersion(Version version, Context context)
        {
            if (version == null)
                return null;

            AppEnvironmentCollection appEnvironments = new AppEnvironmentCollection(context);
            appEnvironments.SortDescriptor.Add(MultiEntitiesEnum.AppEnvironment);
            if (appEnvironments.Load(
                new Criterion(MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.AppVersion, version)) != Status.OK)
            {
                return null;
            }

            return appEnvironments.FirstOrDefault();
        }

        /// <summary>
        /// Loads the environment by id and compares versions. An equal version returns OK without
        /// saving. A lower target throws, for example stored 2.1 and requested 2.0. A higher
        /// target, such as 3.0, is saved and then synchronized.
        /// </summary>
        public static Status AssignVersion(Version version, int appEnvId, Context context)
        {
            var appEnv = Singleton<AppEnvironmentCreator>.Instance.Create(appEnvId, context);
            if (appEnv.AppVersion == version)
                return Status.OK;
            if (appEnv.AppVersion > version)
            {
                throw new Exception("Impossible de changer la version de l'environment à une plus ancienne");
            }
            appEnv.AppVersion = version;
            // A failed save returns its status straight away, so no synchronization is attempted
            // for a version that was not stored.
            var status = appEnv.Save();
            if (status != Status.OK)
                return status;

            InfraSynchHelper.Synchronize(appEnv);
            return status;
        }

        /// <summary>
        /// Returns null when no current infrastructure key is configured or when the infrastructure
        /// is not found. An Id of 0 is treated as not found.
        /// </summary>
        public static IEnumerable<string> GetExternalAppEnvKeys(Context context)
        {
            if (string.IsNullOrEmpty(context.GetMultiEntitiesConfig().CurrentInfraKey))
                return null;
            var infra = BTInfra.GetByKey(context.GetMultiEntitiesConfig().CurrentInfraKey, context);
            if (infra == null || infra.Id == 0)
                return null;

            AppEnvironmentCollection appEnvironments = new AppEnvironmentCollection(context);
            // Selects environments whose InfraId is not the current infrastructure's Id.
            appEnvironments.Load(new Criterion(MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.InfraId, infra.Id, Criterion.Operators.IsNot));
            // Select is deferred, so the keys are read when the caller enumerates the result.
            return appEnvironments.Select(x => x.AppEnvKey);
        }

        #region Report

        /// <summary>
        /// When attributes are given, Query loads only those attributes; otherwise Load fetches
        /// full rows. Offset and limit are passed through to either call. Any non-OK status turns
        /// the result into null.
        /// </summary>
        public static AppEnvReport GetAppEnvReportList(
            Context context,
            SortDescriptor sortDescriptor = null,
            string[] searchWords = null,
            FilterCollection filters = null,
            ICriteria additionalCriteria = null,
            Enum[] attributes = null,
            int limit = 0,
            int offset = 0)
        {
            AppEnvReport appEnvReports = new AppEnvReport(context);
            Criteria criteria = BuildAppEnvReportCriteria(searchWords, filters, additionalCriteria);
            appEnvReports.SortDescriptor = sortDescriptor;
            Status status = Status.OK;
            if (attributes != null)
            {
                status = appEnvReports.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = appEnvReports.Load(criteria, offset, limit);
            }
            if (status != Status.OK)
                appEnvReports = null;
            return appEnvReports;
        }

    
        /// <summary>
        /// Uses the same criteria as the list, so the ids match the rows GetAppEnvReportList would
        /// return for the same inputs and sort.
        /// </summary>
        public static List<int> GetAppEnvReportIds(
            Context context,
            SortDescriptor sortDescriptor = null,
            string[] searchWords = null,
            FilterCollection filters = null,
            ICriteria additionalCriteria = null,
            Enum idAttribute = null)
        {
            AppEnvReport appEnvReports = new AppEnvReport(context);
            Criteria criteria = BuildAppEnvReportCriteria(searchWords, filters, additionalCriteria);
            appEnvReports.SortDescriptor = sortDescriptor;
            return appEnvReports.GetIds(MultiEntitiesEnum.AppEnvironment, idAttribute, null, criteria);
        }


        /// <summary>
        /// Counts with the same criteria as the list, which keeps paging totals consistent with it.
        /// </summary>
        public static long GetAppEnvReportCount(
            Context context,
            string[] searchWords = null,
            FilterCollection filters = null,
            ICriteria additionalCritria = null)
        {
            AppEnvReport appEnvReports = new AppEnvReport(context);
            Criteria criteria = BuildAppEnvReportCriteria(searchWords, filters, additionalCritria);
            return appEnvReports.QueryCount(criteria);
        }

        /// <summary>
        /// Does nothing when the user could not have view access to AppEnvironment. Otherwise it
        /// prepares a data-access object in the context culture's two-letter language and syncs the
        /// filters.
        /// </summary>
        public static void SyncAppEnvReportFilters(
            Context context,
            FilterCollection filters,
            string[] searchWords = null,
            ICriteria additionalCriteria = null,
            bool syncWithSearchWordsOnly = true)
        {
            if (!Singleton<PermissionManager>.Instance.CouldHaveAccess(
                typeof(AppEnvironment),
                OBVATO.Classes.PermissionActionIds.View,
                context))
            {
                return;
            }

            OBVATO.Core.DataAccess.DAAppEnvReport daAppEnvReport = new OBVATO.Core.DataAccess.DAAppEnvReport(context.Storage);
            daAppEnvReport.Language = context.Culture.TwoLetterISOLanguageName;
            // With syncWithSearchWordsOnly (true by default), the filters being synced are left
            // out of the criteria, so only the search words and the additional criteria constrain
            // them.
            ICriteria criteria = BuildAppEnvReportCriteria(
                searchWords,
                syncWithSearchWordsOnly ? null : filters,
                additionalCriteria);
            BTFilter.SyncFilters(daAppEnvReport, criteria, filters, context);
        }

        /// <summary>
        /// Each non-blank search word becomes an OR group: user-string name like the word, or
        /// AppEnvKey like the word. The groups are ANDed together. For example, ["prod","eu"]
        /// becomes (name~prod OR key~prod) AND (name~eu OR key~eu). Filters and the additional
        /// criteria are then ANDed on.
        /// </summary>
        public static Criteria BuildAppEnvReportCriteria(
            string[] searchWords,
            FilterCollection filters,
            ICriteria additionalCritria)
        {
            Criteria criteria = new Criteria();
            Criteria tempCriteria;
            if (searchWords != null)
            {
                foreach (var search in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    tempCriteria = new Criteria();
                    tempCriteria.Add(new Criterion(ListEntity.UserString, UserStringAttributes.Name, search, Criterion.Operators.Like, "aesa"), Criteria.LogicalOperartors.Or);
                    tempCriteria.Add(new Criterion(MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.AppEnvKey, search, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    criteria.Add(tempCriteria, Criteria.LogicalOperartors.And);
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

            // Returns null rather than an empty Criteria when nothing was added, for example when
            // all inputs are null or every search word is blank.
            return criteria.IsEmpty ? null : criteria;
        }
        #endregion
    }
}
