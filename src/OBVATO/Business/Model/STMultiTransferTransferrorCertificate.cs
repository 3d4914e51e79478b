/*
 * Models one certificate that a transferor may draw shares from, with the quantity taken, the
 * price per share and the amount paid. Quantity, AmountPerShare and TotalAmount are linked, so
 * editing one recomputes the others. Each such edit resets TotalPaidAmount to the new total.
 * Validation rejects a quantity larger than the certificate's share count.
 */
using System;

namespace OBVATO.Business.Model
{
    public class STMultiTransferTransferrorCertificate : ValidableObjectModel
    {
        private decimal m_Quantity;
        private decimal m_AmountPerShare;
        private decimal m_TotalPaidAmount;
        private STMultiTransferAssigneeCollectionModel m_Assignees;

        public STMultiTransferTransferrorCertificate(STMultiTransferTransferror transferror)
        {
            Transferror = transferror;
        }

        public STMultiTransferTransferror Transferror { get; set; }

        public int? CertificateId { get; set; }

        public string CertificateNumber { get; set; }

        public DateTime? Date { get; set; }

        public decimal NumberOfShares { get; set; }

        /// <summary>
        /// Shares left after this transfer: with NumberOfShares 100 and Quantity 30 it is 70, while
        /// Quantity 120 gives -20, which ValidateBalance rejects.
        /// </summary>
        public decimal Balance
        {
            get
            {
                return NumberOfShares - Quantity;
            }
        }

        public decimal Quantity
        {
            get { return m_Quantity; }
            set
            {
                if (m_Quantity != value)
                {
                    m_Quantity = value;
                    // Any value entered into TotalPaidAmount earlier is overwritten with Quantity
                    // * AmountPerShare.
                    TotalPaidAmount = TotalAmount;
                    NotifyPropertyChanged("Quantity");
                    NotifyPropertyChanged("TotalAmount");
                    NotifyPropertyChanged("Balance");
                }
            }
        }

        public decimal AmountPerShare
        {
            get { return m_AmountPerShare; }
            set
            {
                if (m_AmountPerShare != value)
                {
                    m_AmountPerShare = value;
                    TotalPaidAmount = TotalAmount;
                    NotifyPropertyChanged("AmountPerShare");
                    NotifyPropertyChanged("TotalAmount");
                }
            }
        }

        public decimal TotalAmount
        {
            get { return Quantity * AmountPerShare; }
            set
            {
                if (TotalAmount != value)
                {
                    // Setting the total derives the unit price: Quantity 40 and a total of 1000
                    // give 25 per share. With Quantity 0 the price becomes 0, so the total reads
                    // back as 0. Change notifications come from the AmountPerShare setter.
                    AmountPerShare = value != 0 && Quantity != 0 ? value / Quantity : 0;
                    TotalPaidAmount = TotalAmount;
                }
            }
        }

        public decimal TotalPaidAmount
        {
            get { return m_TotalPaidAmount; }
            set
            {
                if (m_TotalPaidAmount != value)
                {
                    m_TotalPaidAmount = value;
                    NotifyPropertyChanged("TotalPaidAmount");
                }
            }
        }

        protected override void InitializeValidationManager()
        {
            ValidationManager.Register("Balance", ValidateBalance);
        }

        private void ValidateBalance(OBVATO.Core.DataObjects.ValidationResult result)
        {
            if (Balance < 0)
            {
                result.ErrorMessage = Core.CoreStrings.ShareTransactionBalanceMustNotBeNegative;
            }
        }
    }
}
