/*
 * Builds the filter set of the general ledger transaction list: GetAllFilters offers one date
 * range filter on the TransDate column, and Initialize adds the defaults from GetDefaultFilters
 * before the base initialization.
 */
using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The filters of the general ledger transactions list: transaction date.
    /// </summary>
    public class IndexedGLTransactionFilters : FilterCollection
    {
        public const string c_TransDateKey = "gl_trans_date";

        public IndexedGLTransactionFilters(Context context) : base(context)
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
            // The filter is shown under the activity date label, but it reads the transaction date
            // column.
            filters.Add(new DateRangeFilter(CoreStrings.ActivityDate, c_TransDateKey, IndexedDataEntity.GLTransaction, IndexedGLTransactionAttributes.TransDate));
            return filters;
        }
    }
}
