using System;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Edits a general ledger transaction (GLTransaction): its date, number and description, its
    /// postings (PostingCollectionModel) and notes; knows the sub-ledger transaction that made
    /// it, if any, and whether it may still be changed.
    /// </summary>
    public class TransactionModel : BusinessObjectModel
    {
        private PostingCollectionModel m_Postings;
        private NoteCollectionModel m_Notes;

        public TransactionModel(GLTransaction transaction) : base(transaction)
        {
        }

        public GLTransaction GetTransaction()
        {
            return Data as GLTransaction;
        }

        private GLTransaction Transaction
        {
            get { return Data as GLTransaction; }
        }

        public GLTransactionType Type
        {
            get { return Transaction.TransType; }
        }

        public string Number
        {
            get { return Transaction.Number; }
            set { Transaction.Number = value; }
        }

        public string Reference
        {
            get { return Transaction.Reference; }
            set { Transaction.Reference = value; }
        }

        public string Description
        {
            get { return Transaction.Description; }
            set { Transaction.Description = value; }
        }

        /// <summary>
        /// The date of the transaction (today while none is set).
        /// </summary>
        public DateTime? Date
        {
            get { return Transaction.TransDate ?? DateTime.Today; }
            set { Transaction.TransDate = value; }
        }

        /// <summary>
        /// The financial template the transaction was made from (ImportTransactionFromTemplate).
        /// </summary>
        public int? TemplateId { get; set; }

        public PostingCollectionModel Postings
        {
            get
            {
                if (m_Postings == null)
                {
                    // Building the wrapper must not make the transaction dirty.
                    Transaction.Tracker.Pause();
                    m_Postings = new PostingCollectionModel(Transaction.Postings, Transaction.Id);
                    Transaction.Tracker.Resume();
                }
                return m_Postings;
            }
        }

        public NoteCollectionModel Notes
        {
            get
            {
                if (m_Notes == null)
                    m_Notes = new NoteCollectionModel(Transaction.Notes);
                return m_Notes;
            }
        }

        /// <summary>
        /// The sub-ledger transaction (invoice, payment, purchase...) that made this one; null for
        /// an entry made in the general ledger itself.
        /// </summary>
        public SubLedgerTransaction SubLedgerSource
        {
            get
            {
                GLTransaction transaction = Transaction;
                if (transaction == null || transaction.RefObjectId == 0)
                    return null;
                int[] subLedgerClassIds = new[] { typeof(SubLedgerTransaction), typeof(ClientTransaction), typeof(SupplierTransaction), typeof(TrustTransaction) }
                    .Select(x => ClassIds.Get(x)).ToArray();
                if (!subLedgerClassIds.Contains(transaction.RefObjectClassId))
                    return null;
                return Singleton<SubLedgerTransactionCreator>.Instance.Create(transaction.RefObjectId, Context);
            }
        }

        /// <summary>
        /// A new transaction may be changed; a saved one only when it was made in the general
        /// ledger, is not archived, reconciled or locked by a tax report, and its date is in the
        /// open period.
        /// </summary>
        public virtual bool CanEdit
        {
            get
            {
                GLTransaction transaction = Transaction;
                if (transaction == null)
                    return false;
                if (transaction.IsNew)
                    return true;
                if (transaction.Archived || SubLedgerSource != null)
                    return false;
                if (BTGL.TransactionIsConcilied(transaction) || BTGL.TransactionIsLockedByTaxReport(transaction))
                    return false;
                return BTGL.GetAllowedTransactionDate(Context, true).Include(transaction.TransDate);
            }
        }

        /// <summary>
        /// Adds the amount to the account, on the side given (see GLTransaction.ApplyAmount).
        /// </summary>
        public void ApplyAmount(GLAccount account, decimal amount, GLBalanceKind kind, bool merge)
        {
            Transaction.ApplyAmount(account, amount, kind, merge);
            m_Postings = null;
            NotifyPropertyChanged(nameof(Postings));
        }

        public override Status Load()
        {
            m_Postings = null;
            m_Notes = null;
            return base.Load();
        }
    }
}
