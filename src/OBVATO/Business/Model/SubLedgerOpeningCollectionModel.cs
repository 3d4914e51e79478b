using System;
using System.Linq;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The rows of an opening balance screen of the sub-ledger (receivables or payables), one a
    /// matter. Save writes the rows that hold an amount, not the new rows left at zero.
    /// </summary>
    public abstract class SubLedgerOpeningCollectionModel : BusinessObjectCollectionModel<SubLedgerOpeningItemModel, SubLedgerTransaction>
    {
        private readonly DateTime m_OpeningDate;

        protected SubLedgerOpeningCollectionModel(SubLedgerTransactionCollection details, DateTime openingDate) : base(details)
        {
            m_OpeningDate = openingDate;
            InitializeCollection();
        }

        protected override SubLedgerOpeningItemModel CreateItem(SubLedgerTransaction sourceItem)
        {
            return new SubLedgerOpeningItemModel(sourceItem, m_OpeningDate);
        }

        protected override SubLedgerTransaction GetSourceItem(SubLedgerOpeningItemModel item)
        {
            return item.Transaction;
        }

        /// <summary>
        /// The sum of the rows' amounts.
        /// </summary>
        public decimal Total
        {
            get { return this.Sum(x => x.Amount); }
        }

        public Status Save()
        {
            Status result = Status.Success;
            foreach (SubLedgerOpeningItemModel item in this.Where(x => !x.IsEmpty && x.IsDirty).ToList())
            {
                result = item.Transaction.Save();
                if (result != Status.Success)
                    break;
            }
            return result;
        }
    }
}
