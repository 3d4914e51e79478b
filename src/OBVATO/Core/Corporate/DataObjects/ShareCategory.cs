/*
 * Keeps a share class of a corporation as attribute-backed properties, with related objects
 * resolved on demand. The corporation, the currency, the notes and the classifications are set up
 * in Initialize as lazy references tied to attributes of the category. The accounts of the
 * category are read once by category id and cached; Account picks from them the account with no
 * holder, or adds a new one to the cache. DoSave stores the category, then that account with the
 * category's id, then updates the search index entry, and DoDelete updates the index too.
 * SharesIssued and AvailableShares are computed from the balances of the cached accounts each time
 * they are read.
 */
using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Utils;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    /// <summary>
    /// A category (class) of shares of a corporation, in force from Start to End: its name and
    /// series, its value and currency, the numbering of its certificates, and the rights and
    /// restrictions that its shares carry. The shares issued are held in the share accounts of the
    /// category: one for each shareholder, and one without a holder for the corporation itself.
    /// </summary>
    public class ShareCategory : LifetimeBusinessObject, IClassificableObject
    {
        /// <summary>
        /// Resolved from CorporationId on demand; dropped by the CorporationId setter when the id
        /// changes.
        /// </summary>
        private LazyBusinessObject<CorporationInfo> m_Corporation;
        private LazyBusinessObject<Currency> m_Currency;
        /// <summary>
        /// Notes and classifications are collections of other rows whose ObjectId points to this
        /// category.
        /// </summary>
        private LazyBusinessObjectCollection<NoteCollection> m_Notes;
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;
        /// <summary>
        /// Cache of the localized type string; filled on the first read of Type.
        /// </summary>
        private LocalizableString m_Type;
        /// <summary>
        /// Only set once Account has been read; DoSave saves an account only when this field is
        /// set.
        /// </summary>
        private ShareAccount m_Account;
        /// <summary>
        /// Read once and kept, so later calls return the same collection, including an account
        /// added to it by Account and not saved yet.
        /// </summary>
        private ShareAccountCollection m_Accounts;

        public ShareCategory(Context context = null) : base(context)
        {
        }

        /// <summary>
        /// Takes the id of a stored row; its attributes come from a later Load.
        /// </summary>
        public ShareCategory(int internalId, Context context = null) : base(internalId, context)
        {
        }

        /// <summary>
        /// Used when the attributes have been read already, for instance in bulk.
        /// </summary>
        public ShareCategory(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// A new share class with the attributes of the source (not its id nor its tracking
        /// values) when copy is true; the caller then gives it its corporation.
        /// </summary>
        public ShareCategory(ShareCategory source, bool copy) : base(source?.Context)
        {
            // With copy false, only the source's context is taken and the category is empty.
            if (copy)
                CopyFrom(source);
        }

        protected override void Initialize()
        {
            // The base setup runs first; each reference is then tied to an id attribute of this
            // category and read through its creator.
            base.Initialize();
            m_Corporation = new LazyBusinessObject<CorporationInfo>(Singleton<CorporationInfoCreator>.Instance, this, ShareCategoryAttributes.CorporationId, false, Context);
            m_Currency = new LazyBusinessObject<Currency>(Singleton<CurrencyCreator>.Instance, this, ShareCategoryAttributes.Currency, false, Context);
            // CreateLazyDependency links each collection to this object through its ObjectId
            // attribute.
            m_Notes = CreateLazyDependency(Singleton<NoteCollectionCreator>.Instance, NoteAttributes.ObjectId);
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            // The storage comes from the context of the category.
            return new DAShareCategory(Context.Storage);
        }

        public override string ToString()
        {
            return FullName;
        }

        /// <summary>
        /// The account of the category is created with it, so that the corporation can hold
        /// shares of its own (treasury) from the first transaction.
        /// </summary>
        public override Status DoSave()
        {
            // Read before the save, which can change whether the category counts as new.
            bool wasNew = IsNew;
            Status status = base.DoSave();
            // Example: a new category whose Account was read gets that account saved with the new
            // category id; for a stored category, an account that has not changed since it was
            // read is not saved again.
            if (status == Status.Success && m_Account != null && (wasNew || m_Account.IsNew || m_Account.HasChanged))
            {
                // Set after the category save, because a new category gets its Id only once
                // stored.
                m_Account.CategoryId = Id;
                // The account's status becomes the result, so a failed account save is reported
                // even though the category row has been written.
                status = m_Account.DoSave();
            }
            // The index entry is updated only after a successful save; a deleted category is left
            // to DoDelete.
            if (status == Status.Success && !IsDeleted)
                SyncIndex();
            return status;
        }

        public override Status DoDelete()
        {
            // The index is touched only when the delete succeeded, so that the entry is removed
            // once the row is gone.
            Status status = base.DoDelete();
            if (status == Status.Success)
                SyncIndex();
            return status;
        }

        /// <summary>
        /// Brings the search index entry of the category in line with it (removes it once deleted):
        /// the share category lists read it.
        /// </summary>
        internal void SyncIndex()
        {
            // The synchronizer gets both the category creator and the creator of the indexed
            // entry, and compares the entry with this object.
            new IndexSynchro<ShareCategory>(Context, Singleton<ShareCategoryCreator>.Instance, Singleton<IndexedShareCategoryCreator>.Instance).Sync(this);
        }

        #region Methods

        /// <summary>
        /// The number of the next certificate of the category (prefix and counter); the counter
        /// moves on and is saved with the category.
        /// </summary>
        public string GetNextCertificate()
        {
            // A counter of zero or less starts the numbering at 1. Example: prefix "A-" and
            // counter 0 give "A-1" and leave the counter at 2; the next call gives "A-2".
            int number = CertificateNextNumber > 0 ? CertificateNextNumber : 1;
            // The counter change is an attribute change only, kept once the category is saved;
            // each call moves it on, even when the number is not used.
            CertificateNextNumber = number + 1;
            // A null prefix gives the number alone.
            return (CertificatePrefix ?? string.Empty) + number;
        }

        /// <summary>
        /// The accounts of the category, those of the shareholders and the corporation's own.
        /// </summary>
        public ShareAccountCollection GetAccounts()
        {
            // Built on the first call only; later calls skip the read.
            if (m_Accounts == null)
            {
                m_Accounts = new ShareAccountCollection(Context);
                // A new category has no stored accounts, so its collection starts empty.
                if (!IsNew)
                    m_Accounts.Load(new Criterion(CorporateEntities.ShareAccount, ShareAccountAttributes.ShareCategoryId, Id));
            }
            return m_Accounts;
        }

        #endregion

        #region Properties

        public int CorporationId
        {
            get { return Convert.ToInt32(Attributes[ShareCategoryAttributes.CorporationId]); }
            set
            {
                // The cached corporation is dropped only when the id really changes, so the next
                // read resolves the new id.
                if (SetAttribute(ShareCategoryAttributes.CorporationId, value))
                {
                    m_Corporation.Reset();
                    NotifyPropertyChanged(nameof(Corporation));
                }
            }
        }

        public CorporationInfo Corporation
        {
            get { return m_Corporation.Value; }
            // SetObjectProperty keeps the lazy reference and the id attribute together.
            set { SetObjectProperty(nameof(Corporation), m_Corporation, value); }
        }

        public string Name
        {
            get { return Attributes[ShareCategoryAttributes.CategoryName] as string; }
            set
            {
                // FullName is built from Name, so its listeners are told too.
                if (SetAttribute(ShareCategoryAttributes.CategoryName, value))
                    NotifyPropertyChanged(nameof(FullName));
            }
        }

        public string Series
        {
            get { return Attributes[ShareCategoryAttributes.Series] as string; }
            set
            {
                // Same for Series, the other part of FullName.
                if (SetAttribute(ShareCategoryAttributes.Series, value))
                    NotifyPropertyChanged(nameof(FullName));
            }
        }

        /// <summary>
        /// The name followed by the series, when there is one.
        /// </summary>
        public string FullName
        {
            // Example: Name "Class A" with Series "2" gives "Class A 2"; with a blank Series it
            // gives "Class A"; a null Name with a blank Series gives an empty string.
            get { return string.IsNullOrWhiteSpace(Series) ? Name ?? string.Empty : Name + " " + Series; }
        }

        /// <summary>
        /// The type of the shares, a string of the corpo_share_types list.
        /// </summary>
        public LocalizableString Type
        {
            get
            {
                // A null attribute leaves the type null; otherwise the number is looked up once in
                // the share type list and cached.
                if (m_Type == null && Attributes[ShareCategoryAttributes.Type] != null)
                    m_Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(CorpoListTypes.ShareCategoryType, Convert.ToInt32(Attributes[ShareCategoryAttributes.Type]), Context);
                return m_Type;
            }
            // The setter writes both the attribute and the cached string through the ref field.
            set { SetAttribute(ShareCategoryAttributes.Type, value, ref m_Type); }
        }

        public string Description
        {
            get { return Attributes[ShareCategoryAttributes.Description] as string; }
            set { SetAttribute(ShareCategoryAttributes.Description, value); }
        }

        public decimal? ValuePerShare
        {
            // Null or DBNull in the attribute reads as null (see ToDecimal).
            get { return ToDecimal(ShareCategoryAttributes.ValuePerShare); }
            set { SetNullableAttribute(ShareCategoryAttributes.ValuePerShare, value); }
        }

        public Currency Currency
        {
            get { return m_Currency.Value; }
            set { SetObjectProperty(nameof(Currency), m_Currency, value); }
        }

        public string CertificatePrefix
        {
            get { return Attributes[ShareCategoryAttributes.CertificatePrefix] as string; }
            set { SetAttribute(ShareCategoryAttributes.CertificatePrefix, value); }
        }

        public int CertificateNextNumber
        {
            // A missing value reads as 0, which GetNextCertificate treats as the start of the
            // numbering.
            get { return Convert.ToInt32(Attributes[ShareCategoryAttributes.CertificateNextNumber]); }
            set { SetAttribute(ShareCategoryAttributes.CertificateNextNumber, value); }
        }

        /// <summary>
        /// The number of shares that may be issued (null: unlimited).
        /// </summary>
        public decimal? AuthorizedQuantity
        {
            // Null is the unlimited case that AvailableShares turns into decimal.MaxValue.
            get { return ToDecimal(ShareCategoryAttributes.AuthorizedQuantity); }
            set { SetNullableAttribute(ShareCategoryAttributes.AuthorizedQuantity, value); }
        }

        public decimal VotePerShare
        {
            // A missing value reads as 0, so CanVote is then false and NumberOfVotes of the
            // accounts is 0.
            get { return ToDecimal(ShareCategoryAttributes.VotePerShare).GetValueOrDefault(); }
            set
            {
                // CanVote is derived from this value, so its listeners are told as well.
                if (SetAttribute(ShareCategoryAttributes.VotePerShare, value))
                    NotifyPropertyChanged(nameof(CanVote));
            }
        }

        /// <summary>
        /// True when the shares carry votes.
        /// </summary>
        public bool CanVote
        {
            get { return VotePerShare > 0; }
        }

        public bool DividendRight
        {
            get { return ToBoolean(ShareCategoryAttributes.DividendRight); }
            set { SetAttribute(ShareCategoryAttributes.DividendRight, value); }
        }

        public bool DividendDiscretionary
        {
            get { return ToBoolean(ShareCategoryAttributes.DividendDiscretionary); }
            set { SetAttribute(ShareCategoryAttributes.DividendDiscretionary, value); }
        }

        /// <summary>
        /// The fixed rate of the dividend (null for a variable rate).
        /// </summary>
        public decimal? DividendRate
        {
            get { return ToDecimal(ShareCategoryAttributes.DividendRate); }
            set
            {
                // IsFixedRate is derived from whether a rate is set.
                if (SetNullableAttribute(ShareCategoryAttributes.DividendRate, value))
                    NotifyPropertyChanged(nameof(IsFixedRate));
            }
        }

        /// <summary>
        /// True when the dividend has a fixed rate (DividendRate); else its rate is variable,
        /// based on DividendVariableRateBasedOn.
        /// </summary>
        public bool IsFixedRate
        {
            get { return DividendRate.HasValue; }
            set
            {
                // Example: setting true with no rate stores 0 so that HasValue holds; setting true
                // with a rate of 5 keeps 5; setting false clears the rate.
                if (value && !DividendRate.HasValue)
                    DividendRate = 0;
                else if (!value)
                    DividendRate = null;
            }
        }

        public DividendFixedRateTypes DividendFixedRateType
        {
            // A missing attribute converts to 0, so the enum then reads as its value 0.
            get { return (DividendFixedRateTypes)Convert.ToInt32(Attributes[ShareCategoryAttributes.FixedRateType]); }
            set { SetAttribute(ShareCategoryAttributes.FixedRateType, (int)value); }
        }

        public string DividendVariableRateBasedOn
        {
            get { return Attributes[ShareCategoryAttributes.DividendVariableRateBasedOn] as string; }
            set { SetAttribute(ShareCategoryAttributes.DividendVariableRateBasedOn, value); }
        }

        public string DividendComputedOn
        {
            get { return Attributes[ShareCategoryAttributes.DividendComputedOn] as string; }
            set { SetAttribute(ShareCategoryAttributes.DividendComputedOn, value); }
        }

        public Frequencies? DividendFrequency
        {
            // Stored as its int value; a null attribute gives no frequency.
            get { return Attributes[ShareCategoryAttributes.DividendFrequency] == null ? (Frequencies?)null : (Frequencies)Convert.ToInt32(Attributes[ShareCategoryAttributes.DividendFrequency]); }
            set { SetAttribute(ShareCategoryAttributes.DividendFrequency, value.HasValue ? (object)(int)value.Value : null); }
        }

        public bool DividendIsCumulative
        {
            get { return ToBoolean(ShareCategoryAttributes.DividendIsCumulative); }
            set { SetAttribute(ShareCategoryAttributes.DividendIsCumulative, value); }
        }

        public int? DividendRank
        {
            // Null stays null instead of turning into 0, unlike the int conversions above.
            get { return Attributes[ShareCategoryAttributes.DividendRank] == null ? (int?)null : Convert.ToInt32(Attributes[ShareCategoryAttributes.DividendRank]); }
            set { SetNullableAttribute(ShareCategoryAttributes.DividendRank, value); }
        }

        public bool ProfitRight
        {
            get { return ToBoolean(ShareCategoryAttributes.ProfitRight); }
            set { SetAttribute(ShareCategoryAttributes.ProfitRight, value); }
        }

        public bool ConversionRight
        {
            get { return ToBoolean(ShareCategoryAttributes.ConversionRight); }
            set { SetAttribute(ShareCategoryAttributes.ConversionRight, value); }
        }

        public bool ReimbursementRight
        {
            get { return ToBoolean(ShareCategoryAttributes.ReimbursementRight); }
            set { SetAttribute(ShareCategoryAttributes.ReimbursementRight, value); }
        }

        public int? ReimbursementRank
        {
            // Same null handling as DividendRank.
            get { return Attributes[ShareCategoryAttributes.ReimbursementRank] == null ? (int?)null : Convert.ToInt32(Attributes[ShareCategoryAttributes.ReimbursementRank]); }
            set { SetNullableAttribute(ShareCategoryAttributes.ReimbursementRank, value); }
        }

        /// <summary>
        /// The right to the remaining property (reliquat) on a winding up.
        /// </summary>
        public bool ReimbursementRemaining
        {
            // The property reads and writes the ReimbursementReliquat attribute.
            get { return ToBoolean(ShareCategoryAttributes.ReimbursementReliquat); }
            set { SetAttribute(ShareCategoryAttributes.ReimbursementReliquat, value); }
        }

        public bool CompanyRedemptionRight
        {
            get { return ToBoolean(ShareCategoryAttributes.CompanyRedemptionRight); }
            set { SetAttribute(ShareCategoryAttributes.CompanyRedemptionRight, value); }
        }

        public bool ShareholderRedemptionRight
        {
            get { return ToBoolean(ShareCategoryAttributes.ShareholderRedemptionRight); }
            set { SetAttribute(ShareCategoryAttributes.ShareholderRedemptionRight, value); }
        }

        public bool PurchaseRight
        {
            get { return ToBoolean(ShareCategoryAttributes.PurchaseRight); }
            set { SetAttribute(ShareCategoryAttributes.PurchaseRight, value); }
        }

        public bool VetoRight
        {
            get { return ToBoolean(ShareCategoryAttributes.VetoRight); }
            set { SetAttribute(ShareCategoryAttributes.VetoRight, value); }
        }

        public decimal? VetoRightPercentage
        {
            get { return ToDecimal(ShareCategoryAttributes.VetoRightPercentage); }
            set { SetNullableAttribute(ShareCategoryAttributes.VetoRightPercentage, value); }
        }

        public bool PreemptionRight
        {
            get { return ToBoolean(ShareCategoryAttributes.PreemptionRight); }
            set { SetAttribute(ShareCategoryAttributes.PreemptionRight, value); }
        }

        public bool HasTransfertRestrictions
        {
            // The property reads and writes the TransfertRestriction attribute.
            get { return ToBoolean(ShareCategoryAttributes.TransfertRestriction); }
            set { SetAttribute(ShareCategoryAttributes.TransfertRestriction, value); }
        }

        public string TransfertRestrictionMemo
        {
            get { return Attributes[ShareCategoryAttributes.TransfertRestrictionMemo] as string; }
            set { SetAttribute(ShareCategoryAttributes.TransfertRestrictionMemo, value); }
        }

        public bool ShareholderAgreementSubjection
        {
            get { return ToBoolean(ShareCategoryAttributes.ShareholderAgreementSubjection); }
            set { SetAttribute(ShareCategoryAttributes.ShareholderAgreementSubjection, value); }
        }

        public bool UnanimousShareholderAgreementSubjection
        {
            get { return ToBoolean(ShareCategoryAttributes.UnanimousShareholderAgreementSubjection); }
            set { SetAttribute(ShareCategoryAttributes.UnanimousShareholderAgreementSubjection, value); }
        }

        public bool CompanyChargesSubjection
        {
            get { return ToBoolean(ShareCategoryAttributes.CompanyChargesSubjection); }
            set { SetAttribute(ShareCategoryAttributes.CompanyChargesSubjection, value); }
        }

        public bool EndorsementSubjection
        {
            get { return ToBoolean(ShareCategoryAttributes.EndorsementSubjection); }
            set { SetAttribute(ShareCategoryAttributes.EndorsementSubjection, value); }
        }

        public bool AllPowersRevoked
        {
            get { return ToBoolean(ShareCategoryAttributes.AllPowersRevoked); }
            set { SetAttribute(ShareCategoryAttributes.AllPowersRevoked, value); }
        }

        public NoteCollection Notes
        {
            // Read on first access through the dependency set up in Initialize.
            get { return m_Notes.Value; }
        }

        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        }

        /// <summary>
        /// The account of the category that no shareholder holds (the corporation's own shares);
        /// created when the category has none yet.
        /// </summary>
        public ShareAccount Account
        {
            get
            {
                if (m_Account == null)
                {
                    // The account with no holder is the one whose CorpoActorId reads as 0;
                    // ShareAccount stores a holder of 0 as null and reads null back as 0.
                    m_Account = GetAccounts().FirstOrDefault(x => x.CorpoActorId == 0);
                    if (m_Account == null)
                    {
                        // Setting Category links the new account to this category; it has no
                        // holder, so it becomes the corporation's own.
                        m_Account = new ShareAccount(Context) { Category = this };
                        // Added to the cached accounts so that GetAccounts returns it; DoSave then
                        // stores it because it is new.
                        GetAccounts().Add(m_Account);
                    }
                }
                return m_Account;
            }
        }

        /// <summary>
        /// The totals read for the category (ShareCategoryCollection.AssignAggregates); null when not read.
        /// </summary>
        public ShareCategoryAggregate Aggregate { get; set; }

        /// <summary>
        /// The number of shares that the shareholders hold.
        /// </summary>
        public decimal SharesIssued
        {
            // The corporation's own account is left out; each account's balance is read from its
            // transactions, so this reads the transactions of every shareholder account.
            get { return GetAccounts().Where(x => x.CorpoActorId != 0).Sum(x => x.SharesBalance); }
        }

        /// <summary>
        /// The number of shares that may still be issued: the authorized quantity less the shares
        /// issued (no limit without an authorized quantity).
        /// </summary>
        public decimal AvailableShares
        {
            // Example: 1000 authorized with 250 issued gives 750; with no authorized quantity the
            // result is decimal.MaxValue. The result goes below zero when more shares are issued
            // than authorized.
            get { return AuthorizedQuantity.HasValue ? AuthorizedQuantity.Value - SharesIssued : decimal.MaxValue; }
        }

        private decimal? ToDecimal(Enum attribute)
        {
            object value = Attributes[attribute];
            // Both a null and a DBNull value count as no value.
            if (value == null || value is DBNull)
                return null;
            // The invariant culture makes a string value such as "1.5" convert the same way
            // whatever the culture of the machine.
            return Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private bool ToBoolean(Enum attribute)
        {
            object value = Attributes[attribute];
            // A null or DBNull value reads as false.
            return value != null && !(value is DBNull) && Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
