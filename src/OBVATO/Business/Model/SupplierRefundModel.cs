using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Edits a refund received from a supplier (a supplier transaction of type SupplierRefund): the
    /// amount comes into the refund's account (its main account) and off the accounts payable, and
    /// is applied to the supplier's transactions like a payment.
    /// </summary>
    public class SupplierRefundModel : PaymentModel
    {
        public SupplierRefundModel(SubLedgerTransaction refund)
            : base(refund)
        {
        }

        /// <summary>
        /// A new refund gets its balance and accounting entry; a saved one gets its entry made again
        /// when its account or amount changed. Saved when the model and the refund are valid.
        /// </summary>
        public override Status Save()
        {
            if (Data == null)
                return Status.ObjectDeleted;

            if (IsNew)
            {
                Payment.ComputeBalance();
                string userDescription = Description;
                Payment.GLTransactionRef = CreateGLTransaction();
                if (!string.IsNullOrEmpty(userDescription))
                    Payment.GLTransactionRef.Description = userDescription + " / " + Payment.GLTransactionRef.Description;
            }
            else if (Payment.GLTransactionRef != null)
            {
                SubLedgerTransaction before = Singleton<SubLedgerTransactionCreator>.Instance.Create(Id, Context);
                if (before != null && (before.MainAccountId != Payment.MainAccountId || before.TotalPayAmount.AmountNotEqual(Payment.TotalPayAmount)))
                {
                    BTSubLedgerTransaction.SyncGLTransaction(Payment.GLTransactionRef, CreateGLTransaction().Postings);
                    Payment.ComputeBalance();
                }
            }

            if (IsValid() && Data.IsValid())
            {
                Status status = Data.Save();
                NotifyPropertyChanged("GLTransactionNumber");
                return status;
            }
            return Status.ObjectSavingError;
        }

        private GLTransaction CreateGLTransaction()
        {
            GLAccount refundAccount = BTGL.GetAccountById(Payment.MainAccountId, Context);
            return BTSubLedgerTransaction.CreateGLTransaction_FromSupplierRefund(refundAccount, Payment);
        }
    }
}
