using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    /// <summary>
    /// A share certificate: issued by a transaction (for the quantity it credits), canceled by a
    /// later one. The certificate operations of later transactions take quantities from it; what
    /// they have not taken is its balance.
    /// </summary>
    public class ShareCertificate : BusinessObject
    {
        private LazyBusinessObject<ShareTransaction> m_IssuedFrom;
        private LazyBusinessObject<ShareTransaction> m_CanceledFrom;
        private LazyBusinessObjectCollection<CertificateOperationCollection> m_CertificateOperationsFromCertificate;

        public ShareCertificate(Context context = null) : base(context)
        {
        }

        public ShareCertificate(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ShareCertificate(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_IssuedFrom = new LazyBusinessObject<ShareTransaction>(Singleton<ShareTransactionCreator>.Instance, this, ShareCertificateAttributes.IssuedFromId, false, Context);
            m_CanceledFrom = new LazyBusinessObject<ShareTransaction>(Singleton<ShareTransactionCreator>.Instance, this, ShareCertificateAttributes.CanceledFromId, false, Context);
            m_CertificateOperationsFromCertificate = CreateLazyDependency(Singleton<CertificateOperationCollectionCreator>.Instance, CertificateOperationAttributes.CertificateId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAShareCertificate(Context.Storage);
        }

        public override string ToString()
        {
            return Number ?? string.Empty;
        }

        public string Number
        {
            get { return Attributes[ShareCertificateAttributes.Number] as string; }
            set { SetAttribute(ShareCertificateAttributes.Number, value); }
        }

        public int IssuedFromId
        {
            get { return Convert.ToInt32(Attributes[ShareCertificateAttributes.IssuedFromId]); }
            set
            {
                if (SetAttribute(ShareCertificateAttributes.IssuedFromId, value == 0 ? null : (object)value))
                {
                    m_IssuedFrom.Reset();
                    NotifyPropertyChanged(nameof(IssuedFrom));
                }
            }
        }

        /// <summary>
        /// The transaction that issued the certificate.
        /// </summary>
        public ShareTransaction IssuedFrom
        {
            get { return m_IssuedFrom.Value; }
            set { SetObjectProperty(nameof(IssuedFrom), m_IssuedFrom, value); }
        }

        public int CanceledFromId
        {
            get { return Convert.ToInt32(Attributes[ShareCertificateAttributes.CanceledFromId]); }
            set
            {
                if (SetAttribute(ShareCertificateAttributes.CanceledFromId, value == 0 ? null : (object)value))
                {
                    m_CanceledFrom.Reset();
                    NotifyPropertyChanged(nameof(CanceledFrom));
                    NotifyPropertyChanged(nameof(IsCanceled));
                }
            }
        }

        /// <summary>
        /// The transaction that canceled the certificate (null while it is in force).
        /// </summary>
        public ShareTransaction CanceledFrom
        {
            get { return m_CanceledFrom.Value; }
            set
            {
                if (SetObjectProperty(nameof(CanceledFrom), m_CanceledFrom, value))
                    NotifyPropertyChanged(nameof(IsCanceled));
            }
        }

        public bool IsCanceled
        {
            get { return CanceledFromId != 0 || !m_CanceledFrom.IsNull(); }
        }

        /// <summary>
        /// The operations of later transactions on the certificate.
        /// </summary>
        public CertificateOperationCollection CertificateOperationsFromCertificate
        {
            get { return m_CertificateOperationsFromCertificate.Value; }
        }

        /// <summary>
        /// The quantity issued that no certificate operation has taken yet.
        /// </summary>
        public decimal Balance
        {
            get
            {
                decimal issued = IssuedFrom != null ? IssuedFrom.CreditedQuantity : 0;
                return issued - CertificateOperationsFromCertificate.Where(x => !x.IsDeleted).Sum(x => x.Quantity);
            }
        }

        /// <summary>
        /// The shares of the certificate still held at that date: none before the transaction that
        /// issued it, then the quantity issued less what the operations of the transactions up to
        /// that date have taken.
        /// </summary>
        public decimal getBalanceByDate(DateTime date)
        {
            if (IssuedFrom == null || (IssuedFrom.Date.HasValue && IssuedFrom.Date.Value.Date > date.Date))
                return 0;

            return IssuedFrom.CreditedQuantity - CertificateOperationsFromCertificate
                .Where(x => !x.IsDeleted && x.Transaction != null && (!x.Transaction.Date.HasValue || x.Transaction.Date.Value.Date <= date.Date))
                .Sum(x => x.Quantity);
        }
    }
}
