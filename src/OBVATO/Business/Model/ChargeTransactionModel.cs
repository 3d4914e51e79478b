using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Edits a client transaction that charges an amount without fees or taxes (an interest
    /// invoice, a provision): the amount is the transaction's, not a payment. A new one gets its
    /// balance and its accounting entry when saved.
    /// </summary>
    public abstract class ChargeTransactionModel : PaymentModel
    {
        protected ChargeTransactionModel(SubLedgerTransaction transaction)
            : base(transaction)
        {
        }

        public override decimal Amount
        {
            get { return Payment.TotalTransAmount; }
            set
            {
                if (Payment.TotalTransAmount != value)
                {
                    Payment.TotalTransAmount = value;
                    NotifyPropertyChanged("Amount");
                }
            }
        }

        public override Status Save()
        {
            if (Data == null)
                return Status.ObjectDeleted;

            if (IsNew)
            {
                Payment.ComputeBalance();
                Payment.GLTransactionRef = BTSubLedgerTransaction.CreateGLTransaction(Payment);
            }

            if (IsValid() && Data.IsValid())
                return Data.Save();
            return Status.ObjectSavingError;
        }
    }
}
