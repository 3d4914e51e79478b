/// <summary>
///     Provides tools for manipulating IndexedMatterDoc domains.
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
    /// Static helpers that turn search words, filters and extra criteria into a query on the
    /// indexed case documents, and run it as a count, a page or a filter refresh.
    /// </summary>
    public static class BTMatterDoc
    {
        /// <summary>
        /// Gets the matter doc count with the specified filters from the database
        /// </summary>
        /// <param name="context"></param>
        /// <param name="filters"></param>
        /// <param name="additionalCritria"></param>
        /// <returns></returns>
        public static long GetMatterDocCount(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            var matterDocReport = new MatterDocReport(context);

            // The same criteria are built here as in GetMatterDocs, so the count matches the rows
            // a page query returns for the same inputs.
            var criteria = BuildCriteria(searchWords, filters, additionalCritria);

            return matterDocReport.QueryCount(criteria);
        }

        /// <summary>
        ///     Gets the matter docs with the specified sortDesriptor, searchWords, filters, additionalCritria from the database.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="sortDescriptor">The sort by.</param>
        /// <param name="forUpload">True if we are looking for docs to upload, otherwise false</param>
        /// <param name="searchWords">The search words.</param>
        /// <param name="filters">The filters.</param>
        /// <param name="additionalCriteria">The additional critria.</param>
        /// <param name="limit">The limit.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public static MatterDocReport GetMatterDocs(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, uint limit = 0, uint offset = 0, bool forUpload = false)
        {
            var matterDocReport = new MatterDocReport(context);
            if (forUpload)
                matterDocReport.ForUpload = true;
            // BuildCriteria returns null when nothing was given, so the report is then queried
            // with no restriction at all.
            var criteria = BuildCriteria(searchWords, filters, additionalCriteria);

            matterDocReport.SortDescriptor = sortDescriptor;
            var status = Status.Success;
            // Passing attributes makes the report fetch only those columns; without them the full
            // rows are loaded.
            if (attributes != null)
            {
                // limit and offset are uint but cast to int here, so values above int.MaxValue
                // wrap to negative numbers.
                status = matterDocReport.Query(attributes, criteria, (int)offset, (int)limit);
            }
            else
                status = matterDocReport.Load(criteria, (int)offset, (int)limit);
            // Any status other than Success discards the report, so callers must check for null
            // instead of getting a half-filled result.
            if (status != Status.Success)
            {
                matterDocReport = null;
            }

            return matterDocReport;
        }

        /// <summary>
        ///     Resync the indexed matter docs values list on the filters.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="filters">The filters.</param>
        /// <param name="searchWords">The search words.</param>
        /// <param name="additionalCriteria">The additional criteria.</param>
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            var da = new DAMatterDocReport(context.Storage, true);
            // By default the value lists are rebuilt from the search words and extra criteria
            // only, so each filter's choices are not narrowed by the filters already picked.
            var criteria = BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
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
                // Null, empty and whitespace-only words are skipped; if nothing remains, no word
                // condition is added.
                foreach (var word in searchWords.Where(x => !String.IsNullOrWhiteSpace(x)))
                {
                    // Each word must match the case search text or the document name. Words are
                    // joined with AND, so every word has to be found. For example, "bail" and
                    // "loyer" give (case ~ bail OR doc ~ bail) AND (case ~ loyer OR doc ~ loyer).
                    var subCriteria = new Criteria();

                    subCriteria.Add(new Criterion(IndexedDataEntity.Matter, StandardIndexedAttributes.SearchString, word, Criterion.Operators.Similar), Criteria.LogicalOperartors.And);
                    subCriteria.Add(new Criterion(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.Name, word, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);

                    criteria.Add(subCriteria, Criteria.LogicalOperartors.And);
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

            // An empty Criteria becomes null so that callers pass no criteria at all rather than
            // an empty group.
            if (!criteria.IsEmpty)
            {
                return criteria;
            }
            else
                return null;

        }
    }


}
