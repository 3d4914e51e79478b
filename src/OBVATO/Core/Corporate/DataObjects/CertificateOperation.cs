/*
 * Links a share transaction to a share certificate with a quantity, and keeps both ends as lazy
 * links over their id attributes. Setting an id resets its link and signals the matching object
 * property. Reads and writes go through a DACertificateOperation on the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    /// <summary>
    /// The quantity that a share transaction takes from a certificate.
    /// </summary>
    public class CertificateOperation : BusinessObject
    {
        /// <summary>
        /// Each link is read only on the first use of Transaction or Certificate.
        /// </summary>
        private LazyBusinessObject<ShareTransaction> m_Transaction;
        private LazyBusinessObject<ShareCertificate> m_Certificate;

        public CertificateOperation(Context context = null) : base(context)
        {
        }

        public CertificateOperation(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public CertificateOperation(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Transaction = new LazyBusinessObject<ShareTransaction>(Singleton<ShareTransactionCreator>.Instance, this, CertificateOperationAttributes.TransactionId, false, Context);
            m_Certificate = new LazyBusinessObject<ShareCertificate>(Singleton<ShareCertificateCreator>.Instance, this, CertificateOperationAttributes.CertificateId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DACertificateOperation(Context.Storage);
        }

        public int TransactionId
        {
            // An unset id reads as 0 through Convert.ToInt32.
            get { return Convert.ToInt32(Attributes[CertificateOperationAttributes.TransactionId]); }
            set
            {
                // The link is reset only on a real change, so the held transaction stays loaded
                // when the same id is set again.
                if (SetAttribute(CertificateOperationAttributes.TransactionId, value))
                {
                    m_Transaction.Reset();
                    NotifyPropertyChanged(nameof(Transaction));
                }
            }
        }

        public ShareTransaction Transaction
        {
            get { return m_Transaction.Value; }
            set { SetObjectProperty(nameof(Transaction), m_Transaction, value); }
        }

        public int CertificateId
        {
            get { return Convert.ToInt32(Attributes[CertificateOperationAttributes.CertificateId]); }
            set
            {
                if (SetAttribute(CertificateOperationAttributes.CertificateId, value))
                {
                    m_Certificate.Reset();
                    NotifyPropertyChanged(nameof(Certificate));
                }
            }
        }

        public ShareCertificate Certificate
        {
            get { return m_Certificate.Value; }
            set { SetObjectProperty(nameof(Certificate), m_Certificate, value); }
        }

        public decimal Quantity
        {
            // A missing quantity reads as 0. The invariant culture makes a stored text such as
            // "12.5" read as 12.5 whatever the current culture is.
            get { return Attributes[CertificateOperationAttributes.Quantity] == null ? 0 : Convert.ToDecimal(Attributes[CertificateOperationAttributes.Quantity], System.Globalization.CultureInfo.InvariantCulture); }
            // No linked property depends on the quantity, so nothing else is reset or signalled.
            set { SetAttribute(CertificateOperationAttributes.Quantity, value); }
        }
    }
}
