/*
 * Builds the filters of the share transactions list: Initialize adds the default ones, then runs
 * the base initialization, and GetAllFilters offers a single filter.
 */
using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The filters of the share transactions list: transaction date.
    /// </summary>
    public class IndexedShareTransactionFilters : FilterCollection
    {
        public const string c_DateKey = "share_transaction_date";

        public IndexedShareTransactionFilters(Context context) : base(context)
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
            // A plain date range on the transaction's one Date column, unlike the two-column
            // filters of plannings and share categories.
            filters.Add(new DateRangeFilter("Date", c_DateKey, IndexedDataEntity.ShareTransaction, IndexedShareTransactionAttributes.Date));
            return filters;
        }
    }
}
