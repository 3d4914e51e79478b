/*
 * Represents one transferor in a multi-transfer owned by an STMultiTransferInversedModel, holding
 * the chosen transferor id and the certificates that transferor can give up. The certificates are
 * built lazily from the parent's share account for this transferor and the parent's share
 * category. Changes in that collection are re-raised as a Certificates property change on this
 * object. Validation combines the id checks registered here with the validity of the certificate
 * collection, and FillErrorMsg appends the collection's messages beneath this object's own. The
 * display name comes from an actor created on demand through CorpoActorCreator with the parent's
 * context.
 */
using OBVATO.Core;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System.Collections.Generic;

namespace OBVATO.Business.Model
{
    public class STMultiTransferTransferror : ValidableObjectModel
    {
        private int? m_TransferrorId;
        private STMultiTransferTransferrorCertificateCollectionModel m_Certificates;
        private OBVATO.Core.DataObjects.CorpoActor m_Transferror;

        public STMultiTransferTransferror(STMultiTransferInversedModel transferInversed)
        {
            TransferInversed = transferInversed;
        }

        public STMultiTransferInversedModel TransferInversed { get; set; }

        public int? TransferrorId
        {
            get { return m_TransferrorId; }
            set
            {
                if (m_TransferrorId != value)
                {
                    m_TransferrorId = value;
                    NotifyPropertyChanged("TransferrorId");
                }
            }
        }

        public string TransferrorName
        {
            get { return Transferror != null && Transferror.Actor != null ? Transferror.Actor.DisplayName : string.Empty; }
        }

        public STMultiTransferTransferrorCertificateCollectionModel Certificates
        {
            get
            {
                // Loaded only once: if the parent's date, its share category or TransferrorId is
                // unset at the first read, the cached collection stays empty, and later changes to
                // those values don't reload it here.
                if (m_Certificates == null)
                {
                    m_Certificates = new STMultiTransferTransferrorCertificateCollectionModel(LoadCertificates());
                    m_Certificates.Changed += m_Certificates_Changed;
                }
                return m_Certificates;
            }
            set
            {
                if (m_Certificates != value)
                {
                    // Unsubscribing the old collection stops it from raising Certificates changes
                    // on this object after it has been replaced.
                    if (m_Certificates != null)
                    {
                        m_Certificates.Changed -= m_Certificates_Changed;
                    }

                    m_Certificates = value;

                    if (m_Certificates != null)
                    {
                        m_Certificates.Changed += m_Certificates_Changed;
                    }

                    NotifyPropertyChanged("Certificates");
                }
            }
        }

        private void m_Certificates_Changed(object sender, System.EventArgs e)
        {
            NotifyPropertyChanged("Certificates");
        }

        public override bool IsValid()
        {
            // Both checks always run without short-circuiting, and reading Certificates here may
            // trigger the lazy load.
            var result = base.IsValid();

            if (!Certificates.IsValid())
            {
                result = false;
            }

            return result;
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            // Indentation and bullet that nest each certificate message beneath this object's own
            // messages.
            string separator = "      • ";

            base.FillErrorMsg(errors, errorLevel);
            errors.Add(Certificates.GetCollectionErrorMsg(Certificates.Name, separator, errorLevel));
        }

        protected override void InitializeValidationManager()
        {
            ValidationManager.Register("TransferrorId", ValidateTransferrorId);
        }

        private void ValidateTransferrorId(OBVATO.Core.DataObjects.ValidationResult result)
        {
            if (TransferrorId == null)
            {
                result.ErrorMessage = Core.CoreStrings.ShareTransactionAssigneeMustBeSpecified;
            }
            // Both checks run in turn; when both conditions hold, the second assignment replaces
            // the first message.
            if (TransferInversed != null && TransferrorId == TransferInversed.AssigneeId)
            {
                result.ErrorMessage = Core.CoreStrings.ShareTransactionAssigneeMustNotBeSameAsTransferror;
            }
        }

        private ObservableItemCollection<STMultiTransferTransferrorCertificate> LoadCertificates()
        {
            var result = new ObservableItemCollection<STMultiTransferTransferrorCertificate>();

            if (TransferInversed.Date != null && TransferInversed.ShareCategoryId != null && TransferrorId != null)
            {
                ShareAccount account = TransferInversed.GetShareAccount(TransferrorId, TransferInversed.ShareCategoryId);
                // A missing share account or a missing certificate list yields the empty
                // collection.
                if (account == null || account.Certificates == null)
                {
                    return result;
                }

                foreach (var certificate in account.Certificates)
                {
                    // Only certificates that are not canceled and were issued on or before the
                    // transfer date are offered, so one issued on that exact date is included; its
                    // credited quantity becomes NumberOfShares.
                    if (!certificate.IsCanceled && certificate.IssuedFrom != null && certificate.IssuedFrom.Date <=
                        TransferInversed.Date)
                    {
                        result.Add(new STMultiTransferTransferrorCertificate(this)
                        {
                            CertificateId = certificate.Id,
                            CertificateNumber = certificate.Number,
                            Date = certificate.IssuedFrom.Date,
                            NumberOfShares = certificate.IssuedFrom.CreditedQuantity
                        });
                    }
                }
            }

            return result;
        }

        private OBVATO.Core.DataObjects.CorpoActor Transferror
        {
            get
            {
                // Created once and then cached; it stays null while the id or the parent is
                // missing, which makes TransferrorName empty.
                if(m_Transferror == null && TransferrorId != null && TransferInversed != null)
                {
                    m_Transferror = Singleton<CorpoActorCreator>.Instance.Create(TransferrorId.Value, TransferInversed.Context);
                }

                return m_Transferror;
            }
        }
    }
}
