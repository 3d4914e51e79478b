using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Corpo;
using OBVATO.Core.Utils;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    /// <summary>
    /// An operation on the shares of a corporation (emission, transfer, conversion, purchase...):
    /// it debits a quantity from one share account and credits a quantity to another, may issue a
    /// certificate to the credited account and uses the certificates of its certificate
    /// operations. Detail keeps, as JSON, the texts of the register (Details) and, for a multiple
    /// conversion, its source certificates.
    /// </summary>
    public class ShareTransaction : BusinessObject
    {
        private LazyBusinessObject<CorporationInfo> m_Corporation;
        private LazyBusinessObject<ShareAccount> m_DebitAccount;
        private LazyBusinessObject<ShareAccount> m_CreditAccount;
        private LazyBusinessObject<ShareTransaction> m_LinkedTransactionRef;
        private LazyBusinessObjectCollection<CertificateOperationCollection> m_CertificateOperations;
        private ShareCertificate m_CertificateIssued;
        private bool m_CertificateIssuedRead;

        public ShareTransaction(Context context = null) : base(context)
        {
        }

        public ShareTransaction(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ShareTransaction(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// A new transaction of the corporation, initialized for its operation.
        /// </summary>
        public ShareTransaction(ShareOperations operation, CorporationInfo corporation, Context context = null) : base(context ?? corporation?.Context)
        {
            Operation = operation;
            Corporation = corporation;
            Date = DateTime.Today;
            BTShareTransaction.Initialize(this, Context);
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Corporation = new LazyBusinessObject<CorporationInfo>(Singleton<CorporationInfoCreator>.Instance, this, ShareTransactionAttributes.CorporationId, false, Context);
            m_DebitAccount = new LazyBusinessObject<ShareAccount>(Singleton<ShareAccountCreator>.Instance, this, ShareTransactionAttributes.DebitAccountId, false, Context);
            m_CreditAccount = new LazyBusinessObject<ShareAccount>(Singleton<ShareAccountCreator>.Instance, this, ShareTransactionAttributes.CreditAccountId, false, Context);
            m_LinkedTransactionRef = new LazyBusinessObject<ShareTransaction>(Singleton<ShareTransactionCreator>.Instance, this, ShareTransactionAttributes.LinkedTransactionId, false, Context);
            m_CertificateOperations = CreateLazyDependency(Singleton<CertificateOperationCollectionCreator>.Instance, CertificateOperationAttributes.TransactionId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAShareTransaction(Context.Storage);
        }

        public override string ToString()
        {
            return Operation.ToString() + (Date.HasValue ? " " + Date.Value.ToShortDateString() : string.Empty);
        }

        /// <summary>
        /// The accounts are written before the transaction that refers to them; the certificate
        /// that it issues, after it (the certificate refers to the transaction).
        /// </summary>
        public override Status DoSave()
        {
            Status status = Status.Success;
            if (!IsDeleted)
            {
                foreach (ShareAccount account in new[] { DebitAccountLoaded, CreditAccountLoaded }.Distinct())
                {
                    if (account != null && (account.IsNew || account.HasChanged))
                    {
                        status = account.DoSave();
                        if (status != Status.Success)
                            return status;
                        SyncWithAccounts();
                    }
                }
            }

            status = base.DoSave();
            if (status == Status.Success && !IsDeleted && m_CertificateIssued != null)
                status = SaveCertificate(m_CertificateIssued);
            if (status == Status.Success && !IsDeleted)
                status = CancelUsedCertificates();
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
        /// Brings the search index entry of the transaction in line with it (removes it once
        /// deleted): the share registers read it, and a share conversion completes it.
        /// </summary>
        internal void SyncIndex()
        {
            new IndexSynchro<ShareTransaction>(Context, Singleton<ShareTransactionCreator>.Instance, Singleton<IndexedShareTransactionCreator>.Instance).Sync(this);
        }

        private void SyncWithAccounts()
        {
            if (DebitAccountLoaded != null && DebitAccountId != DebitAccountLoaded.Id)
                SetAttribute(ShareTransactionAttributes.DebitAccountId, DebitAccountLoaded.Id, nameof(DebitAccountId));
            if (CreditAccountLoaded != null && CreditAccountId != CreditAccountLoaded.Id)
                SetAttribute(ShareTransactionAttributes.CreditAccountId, CreditAccountLoaded.Id, nameof(CreditAccountId));
        }

        /// <summary>
        /// A certificate whose shares the certificate operations take is canceled by the
        /// transaction, unless an earlier one canceled it.
        /// </summary>
        private Status CancelUsedCertificates()
        {
            if (m_CertificateOperations.IsNull())
                return Status.Success;
            foreach (CertificateOperation operation in CertificateOperations.Where(x => !x.IsDeleted && x.Quantity != 0))
            {
                ShareCertificate certificate = operation.Certificate;
                if (certificate == null || certificate.IsCanceled)
                    continue;
                certificate.CanceledFromId = Id;
                Status status = certificate.DoSave();
                if (status != Status.Success)
                    return status;
            }
            return Status.Success;
        }

        private Status SaveCertificate(ShareCertificate certificate)
        {
            if (certificate.IssuedFromId != Id)
                certificate.IssuedFromId = Id;
            if (!certificate.IsNew && !certificate.HasChanged)
                return Status.Success;
            // Without a number, only a transaction that credits shares issues its certificate (a
            // note or a conversion issues none).
            if (certificate.IsNew && string.IsNullOrEmpty(certificate.Number) && CreditedQuantity == 0)
                return Status.Success;
            return certificate.DoSave();
        }

        #region Methods

        public bool IsEmission()
        {
            return BTShareTransaction.IsEmission(Operation);
        }

        public bool IsTransfert()
        {
            return BTShareTransaction.IsTransfert(Operation);
        }

        public bool IsConversion()
        {
            return BTShareTransaction.IsConversion(Operation);
        }

        public bool IsPurchase()
        {
            return BTShareTransaction.IsPurchase(Operation);
        }

        public bool IsBalancing()
        {
            return BTShareTransaction.IsBalancing(Operation);
        }

        public bool IsCapitalActionMod()
        {
            return BTShareTransaction.IsCapitalActionMod(Operation);
        }

        /// <summary>
        /// True for a transaction made by a multiple conversion (linked to its main operation).
        /// </summary>
        public bool IsFromConversionMultiple()
        {
            return LinkedTransactionId != 0 && LinkedTransactionRef != null && LinkedTransactionRef.Operation == ShareOperations.MultiConversionOperation;
        }

        /// <summary>
        /// Writes the issued certificate on its own (its number given after the transaction's
        /// save).
        /// </summary>
        public Status SaveIssuedCertificate()
        {
            ShareCertificate certificate = CertificateIssued;
            if (certificate == null || IsNew)
                return Status.Success;
            if (certificate.IssuedFromId != Id)
                certificate.IssuedFromId = Id;
            return certificate.Save();
        }

        /// <summary>
        /// The source certificates of a multiple conversion, as kept in Detail.
        /// </summary>
        public List<MultiShareConversionSourceItem> GetSourceItems()
        {
            return ReadDetails()?.MultiShareConversionSourceItems ?? new List<MultiShareConversionSourceItem>();
        }

        /// <summary>
        /// Keeps the source certificates of a multiple conversion in Detail.
        /// </summary>
        public void UpdateSourceItems(List<MultiShareConversionSourceItem> sourceItems)
        {
            ShareTransactionDetails details = ReadDetails() ?? new ShareTransactionDetails();
            details.MultiShareConversionSourceItems = sourceItems;
            WriteDetails(details);
        }

        /// <summary>
        /// The register texts kept in a Detail column value (as a report reads it); none when it
        /// is empty.
        /// </summary>
        public List<KeyValuePair<string, string>> GetRegisterDetails(string detail)
        {
            return ParseDetails(detail)?.Items ?? new List<KeyValuePair<string, string>>();
        }

        private ShareTransactionDetails ReadDetails()
        {
            return ParseDetails(Attributes[ShareTransactionAttributes.Detail] as string);
        }

        private static ShareTransactionDetails ParseDetails(string detail)
        {
            if (string.IsNullOrWhiteSpace(detail))
                return null;
            return JsonConvert.DeserializeObject<ShareTransactionDetails>(detail);
        }

        private void WriteDetails(ShareTransactionDetails details)
        {
            SetAttribute(ShareTransactionAttributes.Detail, JsonConvert.SerializeObject(details), nameof(Details));
        }

        #endregion

        #region Properties

        public int CorporationId
        {
            get { return Convert.ToInt32(Attributes[ShareTransactionAttributes.CorporationId]); }
            set
            {
                if (SetAttribute(ShareTransactionAttributes.CorporationId, value))
                {
                    m_Corporation.Reset();
                    NotifyPropertyChanged(nameof(Corporation));
                }
            }
        }

        public CorporationInfo Corporation
        {
            get { return m_Corporation.Value; }
            set { SetObjectProperty(nameof(Corporation), m_Corporation, value); }
        }

        public ShareOperations Operation
        {
            get { return (ShareOperations)Convert.ToInt32(Attributes[ShareTransactionAttributes.Operation]); }
            set { SetAttribute(ShareTransactionAttributes.Operation, (int)value); }
        }

        public DateTime? Date
        {
            get { return Attributes[ShareTransactionAttributes.Date] as DateTime?; }
            set { SetNullableAttribute(ShareTransactionAttributes.Date, value); }
        }

        public int DebitAccountId
        {
            get { return Convert.ToInt32(Attributes[ShareTransactionAttributes.DebitAccountId]); }
            set
            {
                if (SetAttribute(ShareTransactionAttributes.DebitAccountId, value == 0 ? null : (object)value))
                {
                    m_DebitAccount.Reset();
                    NotifyPropertyChanged(nameof(DebitAccount));
                }
            }
        }

        /// <summary>
        /// The account from which the shares are taken.
        /// </summary>
        public ShareAccount DebitAccount
        {
            get { return m_DebitAccount.Value; }
            set { SetObjectProperty(nameof(DebitAccount), m_DebitAccount, value); }
        }

        public int CreditAccountId
        {
            get { return Convert.ToInt32(Attributes[ShareTransactionAttributes.CreditAccountId]); }
            set
            {
                if (SetAttribute(ShareTransactionAttributes.CreditAccountId, value == 0 ? null : (object)value))
                {
                    m_CreditAccount.Reset();
                    NotifyPropertyChanged(nameof(CreditAccount));
                }
            }
        }

        /// <summary>
        /// The account to which the shares go.
        /// </summary>
        public ShareAccount CreditAccount
        {
            get { return m_CreditAccount.Value; }
            set { SetObjectProperty(nameof(CreditAccount), m_CreditAccount, value); }
        }

        private ShareAccount DebitAccountLoaded
        {
            get { return m_DebitAccount.IsNull() ? null : m_DebitAccount.Value; }
        }

        private ShareAccount CreditAccountLoaded
        {
            get { return m_CreditAccount.IsNull() ? null : m_CreditAccount.Value; }
        }

        public decimal CreditedQuantity
        {
            get { return ToDecimal(ShareTransactionAttributes.CreditedQuantity); }
            set { SetAttribute(ShareTransactionAttributes.CreditedQuantity, value); }
        }

        public decimal DebitedQuantity
        {
            get { return ToDecimal(ShareTransactionAttributes.DebitedQuantity); }
            set { SetAttribute(ShareTransactionAttributes.DebitedQuantity, value); }
        }

        /// <summary>
        /// Null when no consideration was given.
        /// </summary>
        public decimal? ConsiderationPerShare
        {
            get { return ToNullableDecimal(ShareTransactionAttributes.ConsiderationPerShare); }
            set { SetAttribute(ShareTransactionAttributes.ConsiderationPerShare, value); }
        }

        /// <summary>
        /// Null when no consideration was given.
        /// </summary>
        public decimal? TotalConsideration
        {
            get { return ToNullableDecimal(ShareTransactionAttributes.TotalConsideration); }
            set { SetAttribute(ShareTransactionAttributes.TotalConsideration, value); }
        }

        /// <summary>
        /// The ratio of a split or reverse split (new shares for old ones), kept as its decimal value
        /// (the ratio column is numeric) and read back as a fraction (up to 9 decimals).
        /// </summary>
        public Fraction Ratio
        {
            get
            {
                object value = Attributes[ShareTransactionAttributes.Ratio];
                if (value == null || value is DBNull)
                    return null;
                decimal ratio = Convert.ToDecimal(value);
                long denominator = 1;
                while (ratio != Math.Truncate(ratio) && denominator < 1000000000)
                {
                    ratio *= 10;
                    denominator *= 10;
                }
                return new Fraction((long)Math.Round(ratio), denominator);
            }
            set { SetAttribute(ShareTransactionAttributes.Ratio, value == null ? (object)null : (decimal)value.Numerator / value.Denominator); }
        }

        public decimal TotalPaid
        {
            get { return ToDecimal(ShareTransactionAttributes.TotalPaid); }
            set { SetAttribute(ShareTransactionAttributes.TotalPaid, value); }
        }

        public string TransfertNumber
        {
            get { return Attributes[ShareTransactionAttributes.TransfertNumber]?.ToString(); }
            set { SetAttribute(ShareTransactionAttributes.TransfertNumber, value); }
        }

        public string Note
        {
            get { return Attributes[ShareTransactionAttributes.Note] as string; }
            set { SetAttribute(ShareTransactionAttributes.Note, value); }
        }

        public int LinkedTransactionId
        {
            get { return Convert.ToInt32(Attributes[ShareTransactionAttributes.LinkedTransactionId]); }
            set
            {
                if (SetAttribute(ShareTransactionAttributes.LinkedTransactionId, value == 0 ? null : (object)value))
                {
                    m_LinkedTransactionRef.Reset();
                    NotifyPropertyChanged(nameof(LinkedTransactionRef));
                }
            }
        }

        /// <summary>
        /// The transaction this one was made with (the main operation of a conversion).
        /// </summary>
        public ShareTransaction LinkedTransactionRef
        {
            get { return m_LinkedTransactionRef.Value; }
            set { SetObjectProperty(nameof(LinkedTransactionRef), m_LinkedTransactionRef, value); }
        }

        /// <summary>
        /// The certificate that the transaction issues to the credited account (read by its
        /// IssuedFromId).
        /// </summary>
        public ShareCertificate CertificateIssued
        {
            get
            {
                if (m_CertificateIssued == null && !m_CertificateIssuedRead && !IsNew)
                {
                    m_CertificateIssuedRead = true;
                    ShareCertificate certificate = new ShareCertificate(Context);
                    if (certificate.Load(new OBVATO.Core.Filter.Criterion(CorporateEntities.ShareCertificate, ShareCertificateAttributes.IssuedFromId, Id)) == Status.Success)
                        m_CertificateIssued = certificate;
                }
                return m_CertificateIssued;
            }
            set
            {
                if (!ReferenceEquals(m_CertificateIssued, value))
                {
                    m_CertificateIssued = value;
                    m_CertificateIssuedRead = true;
                    if (value != null && value.IssuedFrom != this)
                        value.IssuedFrom = this;
                    IsDirty = true;
                    NotifyPropertyChanged(nameof(CertificateIssued));
                }
            }
        }

        /// <summary>
        /// The quantities that the transaction takes from existing certificates.
        /// </summary>
        public CertificateOperationCollection CertificateOperations
        {
            get { return m_CertificateOperations.Value; }
        }

        /// <summary>
        /// The texts of the register, by operation name, kept in Detail.
        /// </summary>
        public List<KeyValuePair<string, string>> Details
        {
            get { return ReadDetails()?.Items ?? new List<KeyValuePair<string, string>>(); }
            set
            {
                ShareTransactionDetails details = ReadDetails() ?? new ShareTransactionDetails();
                details.Items = value;
                WriteDetails(details);
            }
        }

        private decimal? ToNullableDecimal(Enum attribute)
        {
            object value = Attributes[attribute];
            if (value == null || value is DBNull)
                return null;
            return Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private decimal ToDecimal(Enum attribute)
        {
            object value = Attributes[attribute];
            if (value == null || value is DBNull)
                return 0;
            return Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
