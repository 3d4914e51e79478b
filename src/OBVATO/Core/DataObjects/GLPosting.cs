/*
 * Models one debit-or-credit line of a general ledger entry and checks, through the validation
 * manager, that it has a transaction, an account and exactly one non-negative amount side.
 * Transaction, account and office are lazy references built in Initialize and reset whenever their
 * id changes. The meta data is a lazy child collection keyed on its ObjectId, in which TaxMetaData
 * finds, replaces, adds or removes the tax entry and marks the posting dirty.
 */
using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A line of a general ledger entry: a debit or a credit on one account, for one office. Its
    /// date follows the entry's. The tax flags of the line (GLPostingTaxMetaData) are kept in its
    /// meta data.
    /// </summary>
    public class GLPosting : BusinessObject
    {
        private LazyBusinessObject<GLTransaction> m_TransactionRef;
        private LazyBusinessObject<GLAccount> m_AccountRef;
        private LazyBusinessObject<InfoBureau> m_InfoBureau;
        private LazyBusinessObjectCollection<MetaDataCollection> m_MetaDataCollection;

        public GLPosting(Context context = null) : base(context)
        {
        }

        public GLPosting(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public GLPosting(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_TransactionRef = new LazyBusinessObject<GLTransaction>(Singleton<GLTransactionCreator>.Instance, this, GLPostingAttributes.TransactionId, false, Context);
            m_AccountRef = new LazyBusinessObject<GLAccount>(Singleton<GLAccountCreator>.Instance, this, GLPostingAttributes.AccountId, false, Context);
            m_InfoBureau = new LazyBusinessObject<InfoBureau>(Singleton<InfoBureauCreator>.Instance, this, GLPostingAttributes.InfoBureauId, false, Context);
            // The meta data are a dependent collection whose ObjectId column points at this
            // posting.
            m_MetaDataCollection = CreateLazyDependency(Singleton<MetaDataCollectionCreator>.Instance, MetaDataAttributes.ObjectId);
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // Each rule is registered under the name of the property it reports on, so its message
            // attaches to that property.
            ValidationManager.Register(nameof(TransactionRef), ValidateTransactionRef);
            ValidationManager.Register(nameof(AccountRef), ValidateAccountRef);
            ValidationManager.Register(nameof(Debit), ValidateDebit);
        }

        /// <summary>
        /// The posting belongs to a transaction.
        /// </summary>
        public void ValidateTransactionRef(ValidationResult result)
        {
            // Either a transaction id or an assigned transaction object is enough, so an assigned
            // object passes even while TransactionId is still 0.
            if (TransactionId == 0 && m_TransactionRef.IsNull())
                result.ErrorMessage = CoreStrings.ErrPostingTransactionEmpty;
        }

        /// <summary>
        /// The posting is booked to an account.
        /// </summary>
        public void ValidateAccountRef(ValidationResult result)
        {
            // Same rule for the account, checked through AccountRef; with a non-zero AccountId the
            // && stops early and AccountRef is not read.
            if (AccountId == 0 && AccountRef == null)
                result.ErrorMessage = CoreStrings.ErrPostingAccountEmpty;
        }

        /// <summary>
        /// The posting is a debit or a credit (not both), never negative.
        /// </summary>
        public void ValidateDebit(ValidationResult result)
        {
            // Example: Debit 120.00, Credit 0 passes; Debit 120.00, Credit 5.00 fails as two
            // sides; Debit -1 fails as negative; both 0 passes this rule.
            if (Debit < 0 || Credit < 0 || (Debit.AmountIsNotZero() && Credit.AmountIsNotZero()))
                result.ErrorMessage = CoreStrings.ErrPostingDebitCredit;
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAGLPosting(Context.Storage);
        }

        public override string ToString()
        {
            // Reading AccountRef may load the account; with none the text starts with a space,
            // e.g. " 120.00 / 0.00", and the amounts use the current culture's decimal separator.
            return (AccountRef != null ? AccountRef.Number : string.Empty) + " " + Debit.ToString("0.00") + " / " + Credit.ToString("0.00");
        }

        public int TransactionId
        {
            get { return Convert.ToInt32(Attributes[GLPostingAttributes.TransactionId]); }
            set
            {
                // Same pattern for every id here: only a change resets the lazy reference and
                // announces the reference property.
                if (SetAttribute(GLPostingAttributes.TransactionId, value))
                {
                    m_TransactionRef.Reset();
                    NotifyPropertyChanged(nameof(TransactionRef));
                }
            }
        }

        public GLTransaction TransactionRef
        {
            get { return m_TransactionRef.Value; }
            set { SetObjectProperty(nameof(TransactionRef), m_TransactionRef, value); }
        }

        /// <summary>
        /// The date of the entry, kept with each line for the balances by date.
        /// </summary>
        public DateTime? TransactionDate
        {
            get { return Attributes[GLPostingAttributes.TransactionDate] as DateTime?; }
            set { SetNullableAttribute(GLPostingAttributes.TransactionDate, value); }
        }

        public int AccountId
        {
            get { return Convert.ToInt32(Attributes[GLPostingAttributes.AccountId]); }
            set
            {
                if (SetAttribute(GLPostingAttributes.AccountId, value))
                {
                    m_AccountRef.Reset();
                    NotifyPropertyChanged(nameof(AccountRef));
                }
            }
        }

        public GLAccount AccountRef
        {
            get { return m_AccountRef.Value; }
            set { SetObjectProperty(nameof(AccountRef), m_AccountRef, value); }
        }

        public decimal Credit
        {
            get { return Convert.ToDecimal(Attributes[GLPostingAttributes.Credit]); }
            // Amounts pass through AsAmount before storing, so the stored value is the normalized
            // one, not always the one assigned; Debit does the same.
            set { SetAttribute(GLPostingAttributes.Credit, value.AsAmount()); }
        }

        public decimal Debit
        {
            get { return Convert.ToDecimal(Attributes[GLPostingAttributes.Debit]); }
            set { SetAttribute(GLPostingAttributes.Debit, value.AsAmount()); }
        }

        public int? InfoBureauId
        {
            // Null when no office is set; the setter stores that null through
            // SetNullableAttribute.
            get { return Attributes[GLPostingAttributes.InfoBureauId] as int?; }
            set
            {
                if (SetNullableAttribute(GLPostingAttributes.InfoBureauId, value))
                {
                    m_InfoBureau.Reset();
                    NotifyPropertyChanged(nameof(InfoBureau));
                }
            }
        }

        public InfoBureau InfoBureau
        {
            get { return m_InfoBureau.Value; }
            set { SetObjectProperty(nameof(InfoBureau), m_InfoBureau, value); }
        }

        /// <summary>
        /// A line left out of the balances.
        /// </summary>
        public bool IsFakePosting
        {
            // An unset flag reads as false, so a line counts in the balances unless it is flagged.
            get { return Convert.ToBoolean(Attributes[GLPostingAttributes.IsFakePosting]); }
            set { SetAttribute(GLPostingAttributes.IsFakePosting, value); }
        }

        /// <summary>
        /// The account's description as the user edited it for this line (shown in exports).
        /// </summary>
        public string EditedAccountDescription
        {
            get { return Attributes[GLPostingAttributes.EditedAccountDescription] as string; }
            set { SetAttribute(GLPostingAttributes.EditedAccountDescription, value); }
        }

        public MetaDataCollection MetaDataCollection
        {
            get { return m_MetaDataCollection.Value; }
        }

        /// <summary>
        /// The tax flags of the line, in its meta data; null when the line has none.
        /// </summary>
        public GLPostingTaxMetaData TaxMetaData
        {
            // Reading the collection loads the meta data if needed; with several tax entries only
            // the first is returned.
            get { return MetaDataCollection.Select(x => x.MetaDataObject).OfType<GLPostingTaxMetaData>().FirstOrDefault(); }
            set
            {
                // The setter works on the first tax entry found and only that one.
                MetaData current = MetaDataCollection.FirstOrDefault(x => x.MetaDataObject is GLPostingTaxMetaData);
                if (current != null)
                {
                    // Null removes the entry; a value replaces the object on the existing entry
                    // rather than adding a second one.
                    if (value == null)
                        MetaDataCollection.Remove(current);
                    else
                        current.MetaDataObject = value;
                }
                else if (value != null)
                {
                    // A new entry is stamped with this posting's class id and id so it links back
                    // to the posting.
                    MetaDataCollection.Add(new MetaData(Context) { ObjectClassId = ClassId, ObjectId = Id, MetaDataObject = value });
                }
                // The change lives in the child collection rather than in Attributes, so the
                // posting is flagged dirty by hand, on every set, even when nothing changed.
                IsDirty = true;
                NotifyPropertyChanged(nameof(TaxMetaData));
            }
        }
    }
}
