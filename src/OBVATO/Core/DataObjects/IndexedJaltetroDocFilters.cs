/*
 * Builds the filter set of the document list: GetAllFilters creates filters on the
 * IndexedJaltetroEntity.Doc columns, and Initialize adds the defaults from GetDefaultFilters
 * before the base initialization.
 */
using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The filters of the documents list: file date, date given by the user, checked out, and the documents' classifications.
    /// </summary>
    public class IndexedJaltetroDocFilters : FilterCollection
    {
        /// <summary>
        /// These keys identify the file date, user date and checked out filters.
        /// </summary>
        public const string c_FileDateKey = "doc_file_date";
        public const string c_UserDateKey = "doc_user_date";
        public const string c_CheckedOutKey = "doc_checked_out";

        public IndexedJaltetroDocFilters(Context context) : base(context)
        {
        }

        public override void Initialize(bool loadItems = true)
        {
            AddRange(GetDefaultFilters(loadItems));
            base.Initialize(loadItems);
        }

        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var filters = new List<IFilter>();
            // There are two separate date filters: one on the file's own date and one on the date
            // the user entered.
            filters.Add(new DateRangeFilter("Date", c_FileDateKey, IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.FileDate));
            filters.Add(new DateRangeFilter(CoreStrings.TxtEventDate, c_UserDateKey, IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.UserDefinedDate));
            // The checked out filter is a yes/no choice on IsCheckedout, shown under the locked-by
            // title.
            filters.Add(CreateYesNoFilter(CoreStrings.LockedByTitle, c_CheckedOutKey, IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.IsCheckedout, loadItems));
            // Classification filters for the document class are appended and matched on the
            // ClassificationItemIds and ClassificationDefIds columns.
            filters.AddRange(BTFilter.CreateAllClassificationFilters(new[] { ClassIds.Get(typeof(JaltetroDoc)) }, IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ClassificationItemIds, IndexedJaltetroDocAttributes.ClassificationDefIds, Context, loadItems));
            return filters;
        }
    }
}
