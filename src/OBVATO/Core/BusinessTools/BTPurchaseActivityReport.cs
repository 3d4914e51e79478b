/*
 * Runs purchase activity report searches. BuildCriteria merges search words, filter criteria and
 * extra criteria into one Criteria. The other methods pass that Criteria to a
 * PurchaseActivityReport to load results, fetch ids or count matches. Filters are created from
 * PurchaseActivityReportFilters and synchronised through a data-access collector, the latter only
 * when the read permission check succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools
{
    public static class BTPurchaseActivityReport
    {
        /// <summary>
        /// With attributes, Query runs on just those attributes; otherwise Load is used. offset and
        /// limit pass through unchanged. Any status other than Success returns null instead of a
        /// partly filled result.
        /// </summary>
        public static PurchaseActivityReport GetIndexedPurchaseActivityReportList(Context context,
            SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            var indexedSearchResult = new PurchaseActivityReport(context);

            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            indexedSearchResult.SortDescriptor = sortDescriptor;
            var status = Status.Success;
            if(attributes != null)
                status = indexedSearchResult.Query(attributes, criteria, offset, limit);
            else
                status = indexedSearchResult.Load(criteria, offset, limit);
            if (status != Status.Success)
                indexedSearchResult = null;
            return indexedSearchResult;
        }

        /// <summary>
        /// Criteria are built as for the list and count methods; the sort descriptor is set before
        /// ids are fetched.
        /// </summary>
        public static List<int> GetPurchaseActivityReportIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            var bibliographyIndexedSearch = new PurchaseActivityReport(context);
            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);
            bibliographyIndexedSearch.SortDescriptor = sortDescriptor;
            return bibliographyIndexedSearch.GetIds(IndexedDataEntity.Activity, idAttribute, null, criteria, false);

        }

        public static long GetPurchaseActivityReportCount(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            var indexedSearchResult = new PurchaseActivityReport(context);
            var criteria = BuildCriteria(searchWords, filters, additionalCritria);
            return indexedSearchResult.QueryCount(criteria);
        }





        public static PurchaseActivityReportFilters CreateFilters(Context context)
        {
            var filters = new PurchaseActivityReportFilters(context);

            filters.Initialize(true);

            return filters;
        }

        /// <summary>
        /// Does nothing unless the permission manager reports possible read access to activities.
        /// By default the filters' own criteria are left out, so synchronisation uses only the
        /// search words and additional criteria; passing false adds them.
        /// </summary>
        public static void SyncFilters(Context context,  FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(Activity), BTFeaturePermission.Actions.Read,  context))
            {
                var dataAccessCollector = new DAPurchaseActivityReport(context.Storage);
                var criteria = BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
                BTFilter.SyncFilters(dataAccessCollector, criteria, filters, context);
            }
        }

        /// <summary>
        /// Each non-blank search word becomes a sub-group. In it, a similarity match on the
        /// activity search string is Or-ed with Like matches on sub-ledger transaction number (once
        /// under the invoicetrns alias, once without), general ledger transaction number and actor
        /// name. Groups are joined with And, so for "smith 1024" each word must match somewhere.
        /// </summary>
        public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            var criteria = new Criteria();

            if (searchWords != null)
            {
                foreach (var searchWord in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    var subCritria = new Criteria();
                    subCritria.Add(
                        new Criterion(IndexedDataEntity.Activity, StandardIndexedAttributes.SearchString, searchWord,
                            Criterion.Operators.Similar), Criteria.LogicalOperartors.And);

                    subCritria.Add(
                        new Criterion(IndexedDataEntity.SubLedgerTransaction,
                            IndexedSubLedgerTransactionAttributes.Number,
                            searchWord, Criterion.Operators.Like, "invoicetrns"), Criteria.LogicalOperartors.Or);
                    subCritria.Add(
                        new Criterion(IndexedDataEntity.SubLedgerTransaction,
                            IndexedSubLedgerTransactionAttributes.Number,
                            searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    subCritria.Add(
                        new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.Number,
                            searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    subCritria.Add(
                        new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name,
                            searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);

                    criteria.Add(subCritria, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                var filterCriteria = filters.ToCriteria();
                criteria.Add(filterCriteria, Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            // When no word, filter or extra criteria was added, null is returned instead of an
            // empty Criteria.
            if (!criteria.IsEmpty)
            {
                return criteria;
            }
            return null;
        }
    }
}
