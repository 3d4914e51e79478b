/*
 * Builds the filter list of the sub-ledger transactions: a date range, a yes/no paid filter and
 * the classification filters of matters, each bound to an attribute of the indexed sub-ledger
 * transaction entity.
 */
using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The filters of the sub-ledger transactions list: date, payment and the transactions' matter classifications.
    /// </summary>
    public class IndexedSubLedgerTransactionFilters : FilterCollection
    {
        public const string c_DateKey = "subledger_date";
        public const string c_IsPaidKey = "subledger_is_paid";

        public IndexedSubLedgerTransactionFilters(Context context) : base(context)
        {
        }

        public override void Initialize(bool loadItems = true)
        {
            // The default filters go in before the base initialization runs, and both get the same
            // loadItems flag.
            AddRange(GetDefaultFilters(loadItems));
            base.Initialize(loadItems);
        }

        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            // The order is fixed: date, paid, then classifications. Only the Matter class id is
            // passed, and loadItems defaults to false here.
            var filters = new List<IFilter>();
            filters.Add(new DateRangeFilter("Date", c_DateKey, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date));
            filters.Add(CreateYesNoFilter(CoreStrings.Paid, c_IsPaidKey, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.IsPaid, loadItems));
            filters.AddRange(BTFilter.CreateAllClassificationFilters(new[] { ClassIds.Get(typeof(Matter)) }, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.ClassificationItemIds, IndexedSubLedgerTransactionAttributes.ClassificationDefIds, Context, loadItems));
            return filters;
        }
    }
}
