using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using Newtonsoft.Json;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An entry of a sub-ledger (client, trust or supplier account) of a matter: an invoice, a
    /// payment, a credit, a trust deposit or withdrawal, a supplier purchase... Its type decides the
    /// subclass that SubLedgerTransactionCreator builds (ClientTransaction, TrustTransaction,
    /// SupplierTransaction); the extra columns of each subclass live in the table of its kind and
    /// are read and written in one go by DASubLedgerTransaction. The general ledger entry of the
    /// transaction (GLTransactionRef) refers back to it by class and id and is saved after it.
    /// </summary>
    public class SubLedgerTransaction : BusinessObject
    {
        /// <summary>
        /// The kinds of sub-ledger transactions, as the transaction type stored with them tells them
        /// (a cashing type is used by the collections, i.e. the payments).
        /// </summary>
        public enum SubLedgerKinds
        {
            Collection = (int)SubLedgerTransactionType.Payment,
        }

        #region Fields

        private LazyBusinessObject<Matter> m_MatterRef;
        private LazyBusinessObject<Actor> m_ActorRef;
        private LazyBusinessObject<GLAccount> m_MainAccountRef;
        private LazyBusinessObject<GLTransaction> m_Deposit;
        private LazyBusinessObject<SubLedgerTransaction> m_SrcTrans;
        private LazyBusinessObjectCollection<SubLedgerTransactionPayorCollection> m_Payors;
        private LazyBusinessObjectCollection<AppliedDetailCollection> m_AppliedDetails;
        private LazyBusinessObjectCollection<MetaDataCollection> m_MetaDataCollection;
        private LazyBusinessObjectCollection<ActivityCollection> m_InvoicedActivities;
        private LazyBusinessObjectCollection<NoteCollection> m_Notes;
        private GLTransaction m_GLTransactionRef;
        private bool m_GLTransactionLoaded;

        #endregion

        #region Constructors

        public SubLedgerTransaction(Context context = null) : this(0, context)
        {
        }

        public SubLedgerTransaction(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public SubLedgerTransaction(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        #endregion

        #region Overrides

        protected override void Initialize()
        {
            base.Initialize();
            m_MatterRef = new LazyBusinessObject<Matter>(Singleton<MatterCreator>.Instance, this, SubLedgerTransactionAttributes.MatterId, false, Context);
            m_ActorRef = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, SubLedgerTransactionAttributes.ActorId, false, Context);
            m_MainAccountRef = new LazyBusinessObject<GLAccount>(Singleton<GLAccountCreator>.Instance, this, SubLedgerTransactionAttributes.MainAccountId, false, Context);
            m_Deposit = new LazyBusinessObject<GLTransaction>(Singleton<GLTransactionCreator>.Instance, this, SubLedgerTransactionAttributes.DepositId, false, Context);
            m_SrcTrans = new LazyBusinessObject<SubLedgerTransaction>(Singleton<SubLedgerTransactionCreator>.Instance, this, SubLedgerTransactionAttributes.SrcTransId, false, Context);
            m_Payors = CreateLazyDependency(Singleton<SubLedgerTransactionPayorCollectionCreator>.Instance, SubLedgerTransactionPayorAttributes.TransactionId);
            m_AppliedDetails = CreateLazyDependency(Singleton<AppliedDetailCollectionCreator>.Instance, AppliedDetailAttributes.SourceId);
            m_MetaDataCollection = CreateLazyDependency(Singleton<MetaDataCollectionCreator>.Instance, MetaDataAttributes.ObjectId);
            m_Notes = CreateLazyDependency(Singleton<NoteCollectionCreator>.Instance, NoteAttributes.ObjectId);
            // The invoiced activities are not owned by the transaction: they are written with it
            // (their InvoiceId) but never deleted with it.
            m_InvoicedActivities = new LazyBusinessObjectCollection<ActivityCollection>(Singleton<ActivityCollectionCreator>.Instance, this, false, ActivityAttributes.InvoiceId, Context);
        }

        internal void SetLoadedMatterRef(Matter value)
        {
            m_MatterRef.Value = value;
        }

        internal void SetLoadedMetaDataCollection(MetaDataCollection metaDatas)
        {
            m_MetaDataCollection.Value = metaDatas;
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DASubLedgerTransaction(Context.Storage);
        }

        /// <summary>
        /// The amounts are validated for every type but in imports and migrations: a transaction
        /// that is not cancelled carries a transaction or a payment amount. A rule of the models
        /// (PaymentModel's Amount), as ValidateTransDate and ValidateNumber. A returned cheque (NSF)
        /// has no amount of its own: NSFCheckModel gives it the cheque's in its save, after validating.
        /// </summary>
        public virtual void ValidateAmount(ValidationResult result)
        {
            if (Context.IsImportOrMigration() || IsCanceled || TransType == SubLedgerTransactionType.NSF)
                return;

            if (TotalTransAmount.AmountIsZero() && TotalPayAmount.AmountIsZero())
                result.ErrorMessage = CoreStrings.ErrLedgerTransAmountInvalid;
        }

        /// <summary>
        /// Writes the transaction (numbered on its first save when it has no number of its own; a
        /// new one given no balance, as a returned cheque, takes that of its amounts), then its
        /// general ledger entry pointed at it, then the activities it invoices.
        /// </summary>
        public override Status DoSave()
        {
            if (IsNew && !IsDeleted && (string.IsNullOrEmpty(Number) || Number == CoreStrings.TxtInvoiceTempNo))
            {
                NumberExpression expression = BTNumberExpression.Get(NumberExpressionName, Context, MatterRef?.InfoBureauId);
                if (expression != null)
                    Number = expression.GetNextNumber();
            }
            if (IsNew && !IsDeleted && Attributes[SubLedgerTransactionAttributes.Balance] == null)
                ComputeBalance();

            Status status = base.DoSave();
            if (status != Status.Success || IsDeleted)
                return status;

            if (m_GLTransactionRef != null)
            {
                m_GLTransactionRef.RefObjectClassId = ClassId;
                m_GLTransactionRef.RefObjectId = Id;
                status = m_GLTransactionRef.DoSave();
                if (status != Status.Success)
                    return status;
            }

            if (!m_InvoicedActivities.IsNull())
                status = m_InvoicedActivities.Save();

            if (status == Status.Success)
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
        /// Brings the search index entry of the transaction in line with it (removes it once deleted).
        /// </summary>
        internal void SyncIndex()
        {
            IndexedObject<SubLedgerTransaction> entry = Singleton<IndexedSubLedgerTransactionCreator>.Instance.Create(Id, Context) ?? new IndexedSubLedgerTransaction(Context);
            entry.SyncFrom(this);
        }

        /// <summary>
        /// Cancels the transaction: it keeps its row and number but owes and pays nothing more.
        /// Unless ignoreGLTrans, its general ledger entry is voided too.
        /// </summary>
        public virtual void Void(bool ignoreGLTrans = false)
        {
            TotalTransAmount = decimal.Zero;
            TotalPayAmount = decimal.Zero;
            Balance = decimal.Zero;
            IsPaid = true;
            IsCanceled = true;

            if (!ignoreGLTrans && GLTransactionRef != null)
                GLTransactionRef.Void();
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Description) ? (Number ?? string.Empty) : Number + " - " + Description;
        }

        #region Validation and rules

        /// <summary>
        /// The transaction has a number.
        /// </summary>
        public void ValidateNumber(ValidationResult result)
        {
            ValidationManager.ValidateStringNotEmpty(Number, CoreStrings.ErrTransactionNumberEmpty, result);
        }

        /// <summary>
        /// The transaction is dated within the period open to transactions.
        /// </summary>
        public void ValidateTransDate(ValidationResult result)
        {
            if (!TransDate.HasValue || !BTGL.GetAllowedTransactionDate(Context, false).Include(TransDate, true, true))
                result.ErrorMessage = CoreStrings.ErrTransactionDateUnauthorized;
        }

        /// <summary>
        /// Sets Balance and IsPaid from the amounts: what the transaction charges less what it
        /// pays, plus what it applies to other transactions, less what others apply to it. A
        /// multi-payment is always settled; a provision keeps no balance and is never paid.
        /// </summary>
        public void ComputeBalance()
        {
            if (TransType == SubLedgerTransactionType.MultiPayment || TransType == SubLedgerTransactionType.Provision)
            {
                Balance = decimal.Zero;
                IsPaid = TransType == SubLedgerTransactionType.MultiPayment;
                return;
            }

            // The details as stored: saving a detail moves the balances by what it changes.
            decimal balance = TotalTransAmount - TotalPayAmount;
            if (!IsNew)
            {
                AppliedDetailCollection appliedFromThis = new AppliedDetailCollection(Context);
                appliedFromThis.Load(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceId, Id, Criterion.Operators.Equal));
                balance += appliedFromThis.Sum(x => x.Amount);
                AppliedDetailCollection appliedToThis = new AppliedDetailCollection(Context);
                appliedToThis.Load(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, Id, Criterion.Operators.Equal));
                // Details of this transaction applied to itself are already counted above.
                balance -= appliedToThis.Where(x => x.SourceId != Id).Sum(x => x.Amount);
            }
            Balance = balance;
            IsPaid = Balance.AmountIsZero();
        }

        /// <summary>
        /// Adds an amount to the stored balance (and paid state) of the transaction, then reads
        /// them back into it and its search index entry.
        /// </summary>
        internal Status MoveBalance(decimal delta)
        {
            if (IsNew || delta.AmountIsZero())
                return Status.Success;
            Status status = GetDAInstance().CastTo<DASubLedgerTransaction>().ApplyPaymentAmount(Id, delta);
            SubLedgerTransaction stored = status == Status.Success ? Singleton<SubLedgerTransactionCreator>.Instance.Create(Id, Context) : null;
            if (stored == null)
                return status == Status.Success ? Status.NotFound : status;
            Tracker.Pause();
            Balance = stored.Balance;
            IsPaid = stored.IsPaid;
            Tracker.Resume();
            SyncIndex();
            return status;
        }

        /// <summary>
        /// The open amount of the transaction at the end of the date.
        /// </summary>
        public decimal GetBalanceToDate(DateTime atDate)
        {
            return BTSubLedgerTransaction.GetBalanceToDate(this, atDate);
        }

        /// <summary>
        /// The description of the general ledger entry of the transaction.
        /// </summary>
        public string GetGLEntryDescription(bool supplierWithPayment = false, bool getTransTypeLabelOnly = false, string transNum = null)
        {
            return BTSubLedgerTransaction.GetGLEntryDescription(this, supplierWithPayment, getTransTypeLabelOnly, transNum);
        }

        /// <summary>
        /// The transaction both charges and pays (a supplier purchase paid at once).
        /// </summary>
        public bool IsTransactionAndPayment()
        {
            return BTLedgerSupplier.IsTransactionAndPayment(this);
        }

        public bool IsTrustTransaction()
        {
            return BTSubLedgerTransaction.IsTrustTransaction(this);
        }

        public bool CanEditTransaction()
        {
            return BTSubLedgerTransaction.CanEditTransaction(this);
        }

        /// <summary>
        /// A new check for the payment of the transaction (null for a type paid otherwise).
        /// </summary>
        public CheckInfo InitializeCheckInfos()
        {
            return BTSubLedgerTransaction.InitializeCheckInfos(this);
        }

        #endregion

        #region Copy and reverse

        /// <summary>
        /// Copies the values of the source transaction (its tax list as a copy of its own) and,
        /// unless excludeMetaDatas, a copy of each of its meta data; with copyGLTransaction, a new
        /// general ledger entry with the same postings as the source's.
        /// </summary>
        public void CopyFrom(BusinessObject source, bool excludeMetaDatas, Enum[] pcToNotCopy, bool copyGLTransaction)
        {
            base.CopyFrom(source, excludeMetaDatas, pcToNotCopy ?? new Enum[0]);

            SubLedgerTransaction transaction = source as SubLedgerTransaction;
            if (transaction == null)
                return;

            foreach (Enum taxes in new Enum[] { ClientTransactionAttributes.Taxes, SupplierTransactionAttributes.Taxes })
            {
                BaseMetaData list = Attributes[taxes] as BaseMetaData;
                if (list != null)
                    Attributes[taxes] = JsonConvert.DeserializeObject<BaseMetaData>(JsonConvert.SerializeObject(list), new MetaDataConverter());
            }

            if (!excludeMetaDatas)
            {
                foreach (MetaData metaData in transaction.MetaDataCollection)
                {
                    MetaData copy = new MetaData(Context);
                    copy.CopyFrom(metaData);
                    copy.ObjectClassId = ClassId;
                    MetaDataCollection.Add(copy);
                }
            }

            if (copyGLTransaction && transaction.GLTransactionRef != null)
            {
                GLTransaction original = transaction.GLTransactionRef;
                GLTransaction gl = new GLTransaction(Context);
                gl.CopyFrom(original, true, GLTransactionAttributes.Number, GLTransactionAttributes.RefObjectClassId, GLTransactionAttributes.RefObjectId);
                foreach (GLPosting posting in original.Postings.Where(x => !x.IsDeleted))
                {
                    GLPosting copy = new GLPosting(Context);
                    copy.CopyFrom(posting, true, GLPostingAttributes.TransactionId);
                    copy.TransactionRef = gl;
                    gl.Postings.Add(copy);
                }
                GLTransactionRef = gl;
            }
        }

        /// <summary>
        /// Turns the transaction into its reverse: every amount (of the transaction, of its kind's
        /// table, of its taxes) changes sign and the postings of its general ledger entry change
        /// side; unless keepNumber, it takes the next number of its kind.
        /// </summary>
        public void Reverse(bool keepNumber)
        {
            foreach (Enum attribute in Attributes.Keys.ToList())
            {
                if ((attribute is SubLedgerTransactionAttributes || attribute is ClientTransactionAttributes || attribute is TrustTransactionAttributes)
                    && Attributes[attribute] is decimal)
                    SetAttribute(attribute, -(decimal)Attributes[attribute], attribute.ToString());
            }

            foreach (Enum taxes in new Enum[] { ClientTransactionAttributes.Taxes, SupplierTransactionAttributes.Taxes })
            {
                TaxDetailsList list = Attributes[taxes] as TaxDetailsList;
                if (list != null && list.Taxes != null)
                {
                    foreach (TaxDetails tax in list.Taxes)
                    {
                        tax.Amount = -tax.Amount;
                        tax.ComputedTax = -tax.ComputedTax;
                        tax.Adjustment = -tax.Adjustment;
                    }
                }
            }

            if (GLTransactionRef != null)
            {
                foreach (GLPosting posting in GLTransactionRef.Postings.Where(x => !x.IsDeleted))
                {
                    decimal debit = posting.Debit;
                    posting.Debit = posting.Credit;
                    posting.Credit = debit;
                }
            }

            if (!keepNumber)
            {
                NumberExpression expression = BTNumberExpression.Get(NumberExpressionName, Context, MatterRef?.InfoBureauId);
                Number = expression != null ? expression.GetNextNumber() : Number + "-R";
            }
        }

        #endregion

        /// <summary>
        /// The general ledger entry is looked up again after a refresh.
        /// </summary>
        internal override void FinishLoad()
        {
            base.FinishLoad();
            m_GLTransactionRef = null;
            m_GLTransactionLoaded = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The number expression that numbers a new transaction of this type: invoices,
        /// payments or trust transactions.
        /// </summary>
        protected virtual string NumberExpressionName
        {
            get
            {
                if (BTSubLedgerTransaction.TrustTransactionTypes.Contains(TransType))
                    return "Fideicommis";
                if (BTSubLedgerTransaction.InvoiceTransactionTypes.Contains(TransType) || TransType == SubLedgerTransactionType.Credit || TransType == SubLedgerTransactionType.Interest)
                    return "Facture";
                return "Paiement";
            }
        }

        public string Number
        {
            get { return Attributes[SubLedgerTransactionAttributes.Number] as string; }
            set { SetAttribute(SubLedgerTransactionAttributes.Number, value); }
        }

        public string Reference
        {
            get { return Attributes[SubLedgerTransactionAttributes.Reference] as string; }
            set { SetAttribute(SubLedgerTransactionAttributes.Reference, value); }
        }

        public string Description
        {
            get { return Attributes[SubLedgerTransactionAttributes.Description] as string; }
            set { SetAttribute(SubLedgerTransactionAttributes.Description, value); }
        }

        public SubLedgerTransactionType TransType
        {
            get { return (SubLedgerTransactionType)Convert.ToInt32(Attributes[SubLedgerTransactionAttributes.TransType] ?? 0); }
            set { SetAttribute(SubLedgerTransactionAttributes.TransType, value); }
        }

        public DateTime? TransDate
        {
            get { return Attributes[SubLedgerTransactionAttributes.TransDate] as DateTime?; }
            set { SetNullableAttribute(SubLedgerTransactionAttributes.TransDate, value); }
        }

        public SubLedgerTransactionMode TransMode
        {
            get { return (SubLedgerTransactionMode)Convert.ToInt32(Attributes[SubLedgerTransactionAttributes.TransMode] ?? 0); }
            set { SetAttribute(SubLedgerTransactionAttributes.TransMode, value); }
        }

        public int MatterId
        {
            get { return Convert.ToInt32(Attributes[SubLedgerTransactionAttributes.MatterId]); }
            set
            {
                if (SetAttribute(SubLedgerTransactionAttributes.MatterId, value))
                {
                    m_MatterRef.Reset();
                    NotifyPropertyChanged(nameof(MatterRef));
                }
            }
        }

        public Matter MatterRef
        {
            get { return m_MatterRef.Value; }
            set { SetObjectProperty(nameof(MatterRef), m_MatterRef, value); }
        }

        public int? ActorId
        {
            get { return Attributes[SubLedgerTransactionAttributes.ActorId] as int?; }
            set
            {
                if (SetNullableAttribute(SubLedgerTransactionAttributes.ActorId, value))
                {
                    m_ActorRef.Reset();
                    NotifyPropertyChanged(nameof(ActorRef));
                }
            }
        }

        public Actor ActorRef
        {
            get { return m_ActorRef.Value; }
            set { SetObjectProperty(nameof(ActorRef), m_ActorRef, value); }
        }

        /// <summary>
        /// The amount the transaction charges (invoice, credit, deposit...).
        /// </summary>
        public decimal TotalTransAmount
        {
            get { return Convert.ToDecimal(Attributes[SubLedgerTransactionAttributes.TotalTransAmount]); }
            set { SetAttribute(SubLedgerTransactionAttributes.TotalTransAmount, value.AsAmount()); }
        }

        /// <summary>
        /// The amount the transaction pays (payment, refund, withdrawal...).
        /// </summary>
        public decimal TotalPayAmount
        {
            get { return Convert.ToDecimal(Attributes[SubLedgerTransactionAttributes.TotalPayAmount]); }
            set { SetAttribute(SubLedgerTransactionAttributes.TotalPayAmount, value.AsAmount()); }
        }

        /// <summary>
        /// What is still open on the transaction.
        /// </summary>
        public decimal Balance
        {
            get { return Convert.ToDecimal(Attributes[SubLedgerTransactionAttributes.Balance]); }
            set { SetAttribute(SubLedgerTransactionAttributes.Balance, value.AsAmount()); }
        }

        /// <summary>
        /// The open amount as it is stored, null for a new transaction.
        /// </summary>
        public decimal? Solde
        {
            get { return Attributes[SubLedgerTransactionAttributes.Balance] == null ? (decimal?)null : Balance; }
        }

        public bool IsPaid
        {
            get { return Convert.ToBoolean(Attributes[SubLedgerTransactionAttributes.IsPaid]); }
            set { SetAttribute(SubLedgerTransactionAttributes.IsPaid, value); }
        }

        public bool IsCanceled
        {
            get { return Convert.ToBoolean(Attributes[SubLedgerTransactionAttributes.IsCanceled]); }
            set { SetAttribute(SubLedgerTransactionAttributes.IsCanceled, value); }
        }

        /// <summary>
        /// The id of MainAccountRef, 0 for none (stored as no account).
        /// </summary>
        public int MainAccountId
        {
            get { return Convert.ToInt32(Attributes[SubLedgerTransactionAttributes.MainAccountId]); }
            set
            {
                if (SetNullableAttribute(SubLedgerTransactionAttributes.MainAccountId, value == 0 ? (int?)null : value))
                {
                    m_MainAccountRef.Reset();
                    NotifyPropertyChanged(nameof(MainAccountRef));
                }
            }
        }

        /// <summary>
        /// The bank or trust account the money goes through.
        /// </summary>
        public GLAccount MainAccountRef
        {
            get { return m_MainAccountRef.Value; }
            set { SetObjectProperty(nameof(MainAccountRef), m_MainAccountRef, value); }
        }

        public bool HasCheck
        {
            get { return Convert.ToBoolean(Attributes[SubLedgerTransactionAttributes.HasCheck]); }
            set { SetAttribute(SubLedgerTransactionAttributes.HasCheck, value); }
        }

        public bool HasReceipt
        {
            get { return Convert.ToBoolean(Attributes[SubLedgerTransactionAttributes.HasReceipt]); }
            set { SetAttribute(SubLedgerTransactionAttributes.HasReceipt, value); }
        }

        public bool Immutable
        {
            get { return Convert.ToBoolean(Attributes[SubLedgerTransactionAttributes.Immutable]); }
            set { SetAttribute(SubLedgerTransactionAttributes.Immutable, value); }
        }

        /// <summary>
        /// The deposit (general ledger entry) the transaction's money was deposited with.
        /// </summary>
        public int? DepositId
        {
            get { return Attributes[SubLedgerTransactionAttributes.DepositId] as int?; }
            set
            {
                if (SetNullableAttribute(SubLedgerTransactionAttributes.DepositId, value))
                {
                    m_Deposit.Reset();
                    NotifyPropertyChanged(nameof(Deposit));
                }
            }
        }

        public GLTransaction Deposit
        {
            get { return m_Deposit.Value; }
            set { SetObjectProperty(nameof(Deposit), m_Deposit, value); }
        }

        /// <summary>
        /// The transaction this one was made from (a multi-payment, a PPA, an expense account...).
        /// </summary>
        public int? SrcTransId
        {
            get { return Attributes[SubLedgerTransactionAttributes.SrcTransId] as int?; }
            set
            {
                if (SetNullableAttribute(SubLedgerTransactionAttributes.SrcTransId, value))
                {
                    m_SrcTrans.Reset();
                    NotifyPropertyChanged(nameof(SrcTrans));
                }
            }
        }

        public SubLedgerTransaction SrcTrans
        {
            get { return m_SrcTrans.Value; }
            set { SetObjectProperty(nameof(SrcTrans), m_SrcTrans, value); }
        }

        public int? PricingModeSystemId
        {
            get { return Attributes[SubLedgerTransactionAttributes.PricingModeSystemId] as int?; }
            set { SetNullableAttribute(SubLedgerTransactionAttributes.PricingModeSystemId, value); }
        }

        /// <summary>
        /// The type of payment or credit chosen by the user (an item of a classification), 0 for none.
        /// </summary>
        public int TypeId
        {
            get { return Convert.ToInt32(Attributes[SubLedgerTransactionAttributes.TypeId]); }
            set { SetNullableAttribute(SubLedgerTransactionAttributes.TypeId, value == 0 ? (int?)null : value); }
        }

        /// <summary>
        /// The general ledger entry of the transaction: the entry that refers to it by class and
        /// id, read on first use. A new entry set here is saved with the transaction.
        /// </summary>
        public GLTransaction GLTransactionRef
        {
            get
            {
                if (!m_GLTransactionLoaded)
                {
                    m_GLTransactionLoaded = true;
                    if (m_GLTransactionRef == null && !IsNew)
                        m_GLTransactionRef = BTGL.GetGLTransaction(this);
                }
                return m_GLTransactionRef;
            }
            set
            {
                if (!ReferenceEquals(m_GLTransactionRef, value))
                {
                    m_GLTransactionRef = value;
                    m_GLTransactionLoaded = true;
                    IsDirty = true;
                    NotifyPropertyChanged(nameof(GLTransactionRef));
                }
            }
        }

        /// <summary>
        /// Who pays the transaction and for how much.
        /// </summary>
        public SubLedgerTransactionPayorCollection Payors
        {
            get { return m_Payors.Value; }
        }

        /// <summary>
        /// The amounts of this transaction applied to others (a payment to invoices...).
        /// </summary>
        public AppliedDetailCollection AppliedDetails
        {
            get { return m_AppliedDetails.Value; }
        }

        /// <summary>
        /// The activities (time and outlays) billed by this transaction.
        /// </summary>
        public ActivityCollection InvoicedActivities
        {
            get { return m_InvoicedActivities.Value; }
        }

        public MetaDataCollection MetaDataCollection
        {
            get { return m_MetaDataCollection.Value; }
        }

        public NoteCollection Notes
        {
            get { return m_Notes.Value; }
        }

        /// <summary>
        /// The file of the invoice and its documents, kept in the meta data of the transaction.
        /// </summary>
        public InvoiceInfo Invoice
        {
            get { return GetMetaData<InvoiceInfo>(); }
            set { SetMetaData(value, nameof(Invoice)); }
        }

        /// <summary>
        /// The check that pays the transaction, kept in its meta data.
        /// </summary>
        public CheckInfo Check
        {
            get { return GetMetaData<CheckInfo>(); }
            set { SetMetaData(value, nameof(Check)); }
        }

        /// <summary>
        /// The receipt given for the transaction, kept in its meta data.
        /// </summary>
        public ReceiptInfo Receipt
        {
            get { return GetMetaData<ReceiptInfo>(); }
            set { SetMetaData(value, nameof(Receipt)); }
        }

        /// <summary>
        /// The name of the mode of payment.
        /// </summary>
        public string TransModeString
        {
            get { return TransMode.GetEnumDescription(); }
        }

        private T GetMetaData<T>() where T : BaseMetaData
        {
            return MetaDataCollection.Select(x => x.MetaDataObject).OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Puts the meta data object of type T in place of the current one (none: removes it).
        /// </summary>
        private void SetMetaData<T>(T value, string propertyName) where T : BaseMetaData
        {
            MetaData current = MetaDataCollection.FirstOrDefault(x => x.MetaDataObject is T);
            if (current != null)
            {
                if (value == null)
                    MetaDataCollection.Remove(current);
                else
                    current.MetaDataObject = value;
            }
            else if (value != null)
            {
                MetaDataCollection.Add(new MetaData(Context) { ObjectClassId = ClassId, ObjectId = Id, MetaDataObject = value });
            }
            IsDirty = true;
            NotifyPropertyChanged(propertyName);
        }

        #endregion
    }
}
