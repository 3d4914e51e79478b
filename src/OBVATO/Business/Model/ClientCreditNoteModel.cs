using System;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Edits a client credit note: a credit on the client's matter, applied to its invoices like a
    /// payment. A new credit note gets its fees, taxes and accounting entry when saved; the credit
    /// report is printed from its data (GetInvoiceExtraInfo) under GetDefaultCreditFileName.
    /// </summary>
    public class ClientCreditNoteModel : PaymentModel
    {
        public ClientCreditNoteModel(SubLedgerTransaction creditNote)
            : base(creditNote)
        {
        }

        /// <summary>
        /// A credit's total is negative (as the ledger, its entry and the reports read it); the
        /// screen shows and edits its positive opposite.
        /// </summary>
        public override decimal Amount
        {
            get { return -Payment.TotalTransAmount; }
            set
            {
                if (Payment.TotalTransAmount != -value)
                {
                    Payment.TotalTransAmount = -value;
                    NotifyPropertyChanged("Amount");
                    NotifyPropertyChanged("AmountUndistributed");
                }
            }
        }

        /// <summary>
        /// A new credit note: its balance and its accounting entry are made from it; once it and the
        /// model are valid, its fees, outlays, taxes, distribution and the entry's postings are made
        /// from what it applies (ResynchWithAppliedDetails), which saves it.
        /// </summary>
        public override Status Save()
        {
            if (Data == null)
                return Status.ObjectDeleted;

            if (IsNew)
            {
                // The balance is the (negative) credit: applying it to invoices brings it back to zero.
                Payment.ComputeBalance();
                // The generated text of the entry follows the user's; it reads the reference of the
                // credit's entry, an empty one until CreateGLTransaction makes it.
                string userDescription = Description;
                Payment.GLTransactionRef = new GLTransaction(Context);
                Payment.GLTransactionRef = BTSubLedgerTransaction.CreateGLTransaction(Payment);
                Payment.GLTransactionRef.Description = string.IsNullOrEmpty(userDescription)
                    ? BTSubLedgerTransaction.GetGLEntryDescription(Payment)
                    : userDescription + " / " + BTSubLedgerTransaction.GetGLEntryDescription(Payment);
            }
            else if (Payment.GLTransactionRef != null)
            {
                // The postings are made again only when the amount changed, which keeps manual
                // changes of the entry otherwise.
                SubLedgerTransaction before = Singleton<SubLedgerTransactionCreator>.Instance.Create(Id, Context);
                if (before != null && before.TotalTransAmount.AmountNotEqual(Payment.TotalTransAmount))
                {
                    GLTransaction originalGlTrans = BTSubLedgerTransaction.CreateGLTransaction(Payment);
                    BTSubLedgerTransaction.SyncGLTransaction(Payment.GLTransactionRef, originalGlTrans.Postings);
                    Payment.ComputeBalance();
                }
                if (Payment.GLTransactionRef.IsDirty)
                    Data.Tracker.IsDirty = true;
            }

            if (IsValid() && Data.IsValid())
            {
                Status status = IsNew ? BTSubLedgerTransaction.ResynchWithAppliedDetails(Payment) : Data.Save();
                NotifyPropertyChanged("GLTransactionNumber");
                return status;
            }
            return Status.ObjectSavingError;
        }

        /// <summary>
        /// What the credit report prints beside the credit note: its description as remark and the
        /// matter's balance before it.
        /// </summary>
        public RpInvoiceExtra GetInvoiceExtraInfo()
        {
            DateTime date = Payment.TransDate.GetValueOrDefault(DateTime.Today);
            decimal previousBalance = decimal.Zero;
            if (Payment.MatterId != 0)
            {
                previousBalance = BTFinancial.ComputeReceivable(new[] { Payment.MatterId }, Context, date);
                // The credit note itself is not part of the balance before it.
                if (!IsNew)
                    previousBalance -= Payment.TotalTransAmount;
            }
            return new RpInvoiceExtra
            {
                Remark = Description,
                PreviousBalance = previousBalance,
                PrintPreviousBalance = true,
                TECLimitDate = date
            };
        }

        /// <summary>
        /// The file name of the credit report: "Crédit", the credit note's number and date.
        /// </summary>
        public string GetDefaultCreditFileName()
        {
            string name = string.Format("{0} {1} {2}", ModelStrings.CreditFileName, Payment.Number,
                Payment.TransDate.GetValueOrDefault(DateTime.Today).ToString("yyyy-MM-dd")).Trim();
            return FileHelper.ReplaceInvalidFileNameCharacters(name, "_");
        }
    }
}
