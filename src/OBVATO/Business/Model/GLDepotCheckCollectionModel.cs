/*
 * Wraps a collection of sub-ledger transactions as item models and totals the amounts of the items
 * the user has checked. Each item exposes its transaction as Payment, and that is how an item is
 * mapped back to its source entry. SetCollectionParent is empty, so items added here get no parent
 * link. The three totals are computed on each call from the current IsChecked, IsCash and Amount
 * values.
 */
using System.Linq;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class GLDepotCheckCollectionModel : BusinessObjectCollectionModel<GLDepotCheckCollectionItemModel, SubLedgerTransaction>
    {
        public GLDepotCheckCollectionModel(SubLedgerTransactionCollection transactions)
            : base(transactions)
        {
            InitializeCollection();
        }

        protected override GLDepotCheckCollectionItemModel CreateItem(SubLedgerTransaction sourceItem)
        {
            return new GLDepotCheckCollectionItemModel(sourceItem);
        }

        protected override SubLedgerTransaction GetSourceItem(GLDepotCheckCollectionItemModel item)
        {
            return item.Payment;
        }

        public override string Name
        {
            get { return "ClientTransaction"; }
        }

        protected override void SetCollectionParent(GLDepotCheckCollectionItemModel item)
        {
        }

        public decimal GetCashAmount()
        {
            return this.Where(x => x.IsChecked && x.IsCash).Sum(x => x.Amount);
        }

        /// <summary>
        /// Cash and check amounts split the checked items by IsCash, so GetCashAmount plus
        /// GetCheckAmount equals GetTotalAmount. With no checked items, all three return zero.
        /// </summary>
        public decimal GetCheckAmount()
        {
            return this.Where(x => x.IsChecked && !x.IsCash).Sum(x => x.Amount);
        }

        public decimal GetTotalAmount()
        {
            return this.Where(x => x.IsChecked).Sum(x => x.Amount);
        }
    }
}
