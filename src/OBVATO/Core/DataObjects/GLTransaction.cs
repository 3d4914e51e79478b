using System;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An entry of the general ledger: a dated, numbered set of postings (debits and credits on
    /// accounts) that must balance. An entry made for another object (a sub-ledger transaction, a
    /// deposit...) refers to it by class and id (RefObjectClassId, RefObjectId).
    /// </summary>
    public class GLTransaction : BusinessObject
    {
        private LazyBusinessObjectCollection<GLPostingCollection> m_Postings;
        private LazyBusinessObjectCollection<NoteCollection> m_Notes;

        public GLTransaction(Context context = null) : base(context)
        {
        }

        public GLTransaction(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public GLTransaction(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Postings = CreateLazyDependency(Singleton<GLPostingCollectionCreator>.Instance, GLPostingAttributes.TransactionId);
            m_Notes = CreateLazyDependency(Singleton<NoteCollectionCreator>.Instance, NoteAttributes.ObjectId);
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register(nameof(Postings), ValidatePostings);
            ValidationManager.Register(nameof(TransDate), ValidateTransDate);
        }

        /// <summary>
        /// The entry is dated within the period open to transactions.
        /// </summary>
        public void ValidateTransDate(ValidationResult result)
        {
            // The opening entries are dated before the ledger start (InTransitOpeningItemModel).
            if (Context.IsImportOrMigration() || TransType == GLTransactionType.OpeningInTransit)
                return;
            if (!TransDate.HasValue || !BTGL.GetAllowedTransactionDate(Context, false).Include(TransDate, true, true))
                result.ErrorMessage = CoreStrings.ErrTransactionDateUnauthorized;
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAGLTransaction(Context.Storage);
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Description) ? (Number ?? string.Empty) : Number + " - " + Description;
        }

        #region Validation

        /// <summary>
        /// Every posting has an account, and the debits equal the credits.
        /// </summary>
        public void ValidatePostings(ValidationResult result)
        {
            if (Postings.Any(x => !x.IsDeleted && x.AccountId == 0 && x.AccountRef == null))
            {
                result.ErrorMessage = CoreStrings.ErrPostingAccountEmpty;
                return;
            }

            // A fake posting is left out of the balance (GLPostingAttributes.IsFakePosting).
            if (!Postings.Where(x => !x.IsDeleted && !x.IsFakePosting).Sum(x => x.Debit).AmountEqual(Postings.Where(x => !x.IsDeleted && !x.IsFakePosting).Sum(x => x.Credit)))
                result.ErrorMessage = CoreStrings.ErrTransactionPostingsBalance;
        }

        #endregion

        #region Postings

        /// <summary>
        /// Applies the amount to the account: to its posting of this entry when merge and it has
        /// one, else to a new posting. Debit adds to the debits, Credit to the credits, Default to
        /// the account's normal side; the posting keeps the net of both on one side.
        /// </summary>
        public GLPosting ApplyAmount(GLAccount account, decimal amount, GLBalanceKind kind, bool merge = true, bool isFakePosting = false)
        {
            return ApplyAmount(account, null, amount, kind, merge, isFakePosting);
        }

        /// <summary>
        /// Same as ApplyAmount on an account, for the posting of the office infoBureauId.
        /// </summary>
        public GLPosting ApplyAmount(GLAccount account, int? infoBureauId, decimal amount, GLBalanceKind kind, bool merge = true, bool isFakePosting = false)
        {
            GLPosting posting = null;
            if (merge && account != null)
                posting = Postings.FirstOrDefault(x => !x.IsDeleted && x.AccountId == account.Id && x.IsFakePosting == isFakePosting
                    && (infoBureauId == null || x.InfoBureauId == infoBureauId));

            if (posting == null)
            {
                posting = new GLPosting(Context);
                posting.AccountRef = account;
                posting.TransactionRef = this;
                posting.TransactionDate = TransDate;
                posting.IsFakePosting = isFakePosting;
                if (infoBureauId != null)
                    posting.InfoBureauId = infoBureauId;
                Postings.Add(posting);
            }

            if (kind == GLBalanceKind.Default)
                kind = account == null ? GLBalanceKind.Debit : BTGL.GetAccountBalanceKind(account);
            if (kind == GLBalanceKind.Credit)
                amount = -amount;

            decimal net = posting.Debit - posting.Credit + amount;
            posting.Debit = net > 0 ? net : decimal.Zero;
            posting.Credit = net < 0 ? -net : decimal.Zero;
            return posting;
        }

        /// <summary>
        /// Same as ApplyAmount on an account, for the system account systemId of the office.
        /// </summary>
        public GLPosting ApplyAmount(int systemId, int? infoBureauId, decimal amount, GLBalanceKind kind, bool merge = true, bool isFakePosting = false)
        {
            return ApplyAmount(BTGL.GetSystemAccount(Context, systemId, infoBureauId), infoBureauId, amount, kind, merge, isFakePosting);
        }

        /// <summary>
        /// Cancels the entry: its postings are removed with its next save, the entry itself stays
        /// as the trace of the cancelled transaction.
        /// </summary>
        public void Void()
        {
            foreach (GLPosting posting in Postings.ToList())
                posting.IsDeleted = true;
            IsDirty = true;
        }

        public decimal TotalDebit
        {
            get { return Postings.Where(x => !x.IsDeleted).Sum(x => x.Debit); }
        }

        public decimal TotalCredit
        {
            get { return Postings.Where(x => !x.IsDeleted).Sum(x => x.Credit); }
        }

        #endregion

        #region Save

        /// <summary>
        /// A new entry is numbered from the number expression of its kind, unless UseCurrentNumber;
        /// its postings take its date.
        /// </summary>
        public override Status DoSave()
        {
            if (IsNew && !IsDeleted && !UseCurrentNumber)
            {
                NumberExpression expression = BTNumberExpression.Get(NumberExpressionName, Context);
                if (expression != null)
                    Number = expression.GetNextNumber();
            }

            if (!IsDeleted)
            {
                foreach (GLPosting posting in Postings)
                    posting.TransactionDate = TransDate;
            }
            Status status = base.DoSave();
            if (status == Status.Success && !IsDeleted)
                SyncIndex();
            return status;
        }

        public override Status DoDelete()
        {
            Status status = base.DoDelete();
            if (status == Status.Success)
                SyncIndex();
            return status;
        }

        /// <summary>
        /// Brings the search index entry of the entry in line with it (removes it once deleted).
        /// </summary>
        internal void SyncIndex()
        {
            IndexedObject<GLTransaction> entry = Singleton<IndexedGLTransactionCreator>.Instance.Create(Id, Context) ?? new IndexedGLTransaction(Context);
            entry.SyncFrom(this);
        }

        /// <summary>
        /// The number expression of the entries of this kind: client, supplier, trust or journal.
        /// </summary>
        private string NumberExpressionName
        {
            get
            {
                int type = (int)TransType;
                if (type >= 600 && type < 700)
                    return "GLTrust";
                if (type == (int)GLTransactionType.AP_Invoice || type == (int)GLTransactionType.AP_Credit || type == (int)GLTransactionType.AP_Interest
                    || type == (int)GLTransactionType.AP_Payment || type == (int)GLTransactionType.AP_Refund || type == (int)GLTransactionType.AP_PPA
                    || type == (int)GLTransactionType.AP_ExpenseAccount || type == (int)GLTransactionType.AP_ExpenseAccountPayment)
                    return "GLFournisseur";
                if ((type >= 10 && type < 20) || (type >= 26 && type <= 29) || type == (int)GLTransactionType.AR_ExternalPayment || type == (int)GLTransactionType.AR_Adjustment)
                    return "GLClient";
                return "GLJournalGeneral";
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The number set by the caller is kept on the first save instead of a new one.
        /// </summary>
        public bool UseCurrentNumber { get; set; }

        public string Number
        {
            get { return Attributes[GLTransactionAttributes.Number] as string; }
            set { SetAttribute(GLTransactionAttributes.Number, value); }
        }

        public string Reference
        {
            get { return Attributes[GLTransactionAttributes.Reference] as string; }
            set { SetAttribute(GLTransactionAttributes.Reference, value); }
        }

        public string Description
        {
            get { return Attributes[GLTransactionAttributes.Description] as string; }
            set { SetAttribute(GLTransactionAttributes.Description, value); }
        }

        public GLTransactionType TransType
        {
            get { return (GLTransactionType)Convert.ToInt32(Attributes[GLTransactionAttributes.TransTypeId] ?? 0); }
            set { SetAttribute(GLTransactionAttributes.TransTypeId, (int)value); }
        }

        public DateTime? TransDate
        {
            get { return Attributes[GLTransactionAttributes.TransDate] as DateTime?; }
            set { SetNullableAttribute(GLTransactionAttributes.TransDate, value); }
        }

        public int RefObjectClassId
        {
            get { return Convert.ToInt32(Attributes[GLTransactionAttributes.RefObjectClassId]); }
            set { SetAttribute(GLTransactionAttributes.RefObjectClassId, value); }
        }

        public int RefObjectId
        {
            get { return Convert.ToInt32(Attributes[GLTransactionAttributes.RefObjectId]); }
            set { SetAttribute(GLTransactionAttributes.RefObjectId, value); }
        }

        public bool Archived
        {
            get { return Convert.ToBoolean(Attributes[GLTransactionAttributes.Archived]); }
            set { SetAttribute(GLTransactionAttributes.Archived, value); }
        }

        public GLPostingCollection Postings
        {
            get { return m_Postings.Value; }
        }

        public NoteCollection Notes
        {
            get { return m_Notes.Value; }
        }

        #endregion
    }
}
