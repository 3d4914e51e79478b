/*
 * Represents one existing certificate in a multi-transfer, holding its share count and the
 * assignees receiving shares from it. Balance is the share count minus the sum of assignee
 * quantities, and it is re-announced whenever the assignee collection raises Changed. Validity
 * combines the certificate's own rule, that the balance must not go negative, with every
 * assignee's rules. The error text appends the assignees' merged messages under the collection
 * heading.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;


namespace OBVATO.Business.Model
{
    public class STMultiTransferCertificate : ValidableObjectModel
    {
        private STMultiTransferAssigneeCollectionModel m_Assignees;

        /// <summary>
        /// Main class used when transferring shares
        /// </summary>
        public STMultiTransferCertificate(STMultiTransferModel tranferModel)
        {
            TranferModel = tranferModel;
        }

        public STMultiTransferModel TranferModel
        {
            get;
            set;
        }

        public int? CertificateId
        {
            get;
            set;
        }

        public string CertificateNumber
        {
            get;
            set;
        }

        public DateTime? Date
        {
            get;
            set;
        }

        public decimal NumberOfShares
        {
            get;
            set;
        }

        public decimal Balance
        {
            get
            {
                // For example, 100 shares with assignees taking 60 and 50 gives -10, which
                // ValidateBalance rejects; with no assignees the balance is the full share count.
                return NumberOfShares - Assignees.Sum(x => x.Quantity);
            }
        }

        public STMultiTransferAssigneeCollectionModel Assignees
        {
            get
            {
                // Created on first read from an empty starting list, so the Changed handler is
                // attached exactly once, to this one instance.
                if (m_Assignees == null)
                {
                    m_Assignees = new STMultiTransferAssigneeCollectionModel(new ObservableItemCollection<STMultiTransferAssignee>());
                    m_Assignees.Changed += new EventHandler(m_Assignees_Changed);
                }
                return m_Assignees;
            }
        }

        private void m_Assignees_Changed(object sender, EventArgs e)
        {
            NotifyPropertyChanged("Balance");
            NotifyPropertyChanged("Assignees");
        }

        public override bool IsValid()
        {
            // Assignees are evaluated even when the certificate's own rules have already failed.
            bool result = base.IsValid();

            if (!Assignees.IsValid())
                result = false;

            return result;
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            string separator = "      • ";
            base.FillErrorMsg(errors, errorLevel);
            // When no assignee has errors, the added entry is an empty string, because
            // GetCollectionErrorMsg returns empty in that case.
            errors.Add(Assignees.GetCollectionErrorMsg(Assignees.Name, separator, errorLevel));
        }

        protected override void InitializeValidationManager()
        {
            ValidationManager.Register("Balance", ValidateBalance);
        }

        private void ValidateBalance(ValidationResult result)
        {
            if (Balance < 0)
            {
                result.ErrorMessage = CoreStrings.ShareTransactionBalanceMustNotBeNegative;
            }
        }
    }
}
