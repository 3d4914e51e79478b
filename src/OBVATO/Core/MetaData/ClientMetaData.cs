/*
 * Holds a client's extra data as properties that raise a change notice, built through
 * ClientFactory. Most setters store a value only when it differs from the current one and then
 * notify with the property name. The three Ref properties hold loaded related objects and are
 * skipped by both JSON and data-contract serialization. While they are set, the address, phone and
 * email id getters read ids from them instead of the stored fields, so serialized output carries
 * ids. CreditLimitInfo is created on first read, and changes inside it are reported as a change of
 * CreditLimitInfo itself.
 */
using OBVATO.Core.DataObjects;
using Newtonsoft.Json;

using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using OBVATO.Utilities;
using System.Runtime.Serialization;

namespace OBVATO.Core.MetaData
{
    class Client : BaseMetaData
    {
        /// <summary>
        /// Loaded address object. While it is non-null, CorrespondingAddressId reports its Id and
        /// ignores the stored field.
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        public Address CorrespondingAddressRef { get; set; }
        /// <summary>
        /// Same role for the phone: while it is non-null, CorrespondingPhoneId reports its Id.
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        public Phone CorrespondingPhoneRef { get; set; }
        /// <summary>
        /// Loaded email objects. While this is non-null, EmailIds is rebuilt from their Ids on
        /// every read.
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        public ObservableCollection<OBVATO.Core.DataObjects.Email> EmailsRef { get; set; }

        private string m_Number;
        public string Number
        {
            get { return m_Number; }
            set
            {
                // The guard stops an assignment of the same value from raising a notice. String
                // inequality compares content, so equal text is no change, while null and empty
                // count as different.
                if (m_Number != value)
                {
                    m_Number = value;
                    NotifyPropertyChanged("Number");
                }
            }
        }

        private int? m_ResponsibleId;
        public int? ResponsibleId
        {
            get { return m_ResponsibleId; }
            set
            {
                // Lifted comparison on int?: null to null is no change, while null to 5 or 5 to
                // null notifies.
                if (m_ResponsibleId != value)
                {
                    m_ResponsibleId = value;
                    NotifyPropertyChanged("ResponsibleId");
                }
            }
        }

        private int? m_RespondentId;
        public int? RespondentId
        {
            get { return m_RespondentId; }
            set
            {
                if (m_RespondentId != value)
                {
                    m_RespondentId = value;
                    NotifyPropertyChanged("RespondentId");
                }
            }
        }

        private int? m_CorrespondingAddressId;
        public int? CorrespondingAddressId
        {
            get
            {
                // The reference takes precedence: with CorrespondingAddressRef.Id 12 and a stored
                // 7, the getter returns 12. A set still updates the field and notifies, but the
                // new value shows through the getter only once the reference is null.
                if (CorrespondingAddressRef != null)
                    return CorrespondingAddressRef.Id;
                return m_CorrespondingAddressId;
            }
            set
            {
                if (m_CorrespondingAddressId != value)
                {
                    m_CorrespondingAddressId = value;
                    NotifyPropertyChanged("CorrespondingAddressId");
                }
            }
        }
        private int? m_CorrespondingPhoneId;
        public int? CorrespondingPhoneId
        {
            get
            {
                // Same precedence as the address id: an attached phone reference hides the stored
                // value.
                if (CorrespondingPhoneRef != null)
                    return CorrespondingPhoneRef.Id;
                return m_CorrespondingPhoneId;
            }
            set
            {
                if(m_CorrespondingPhoneId != value)
                {
                    m_CorrespondingPhoneId = value;
                    NotifyPropertyChanged("CorrespondingPhoneId");
                }
            }
        }

        private List<int> m_EmailIds;
        public List<int> EmailIds
        {
            get 
            {
                // Builds a new list on each read, so edits to the returned list change neither
                // EmailsRef nor the stored list. An empty EmailsRef yields an empty list rather
                // than the stored ids.
                if (EmailsRef != null)
                    return EmailsRef.Select(x => x.Id).ToList();
                return m_EmailIds;
            }
            set
            {
                // Lists compare by reference here, so a different list holding the same ids still
                // notifies. Changing items inside the current list raises nothing.
                if (m_EmailIds != value)
                {
                    m_EmailIds = value;
                    NotifyPropertyChanged("EmailIds");
                }
            }
        }

        private int? m_TaxGroupClassificationItemId;
        /// <summary>
        /// JSON reads and writes this value under the name TaxGroupId, while change notices keep
        /// the property name.
        /// </summary>
        [JsonProperty(PropertyName = "TaxGroupId")]
        public int? TaxGroupClassificationItemId
        {
            get { return m_TaxGroupClassificationItemId; }
            set
            {
                if (m_TaxGroupClassificationItemId != value)
                {
                    m_TaxGroupClassificationItemId = value;
                    NotifyPropertyChanged("TaxGroupClassificationItemId");
                }
            }
        }

        private bool m_UserOfficeTax;
        public bool UseOfficeTax
        {
            get { return m_UserOfficeTax; }
            set
            {
                if (m_UserOfficeTax != value)
                {
                    m_UserOfficeTax = value;
                    NotifyPropertyChanged("UseOfficeTax");
                }
            }
        }

        private CreditLimitInfo m_CreditLimitInfo;

        public CreditLimitInfo CreditLimitInfo
        {
            get
            {
                // Created on first read, so the getter never returns null and the new instance
                // already carries the forwarding handler. This first creation raises no notice.
                if (m_CreditLimitInfo == null)
                {
                    m_CreditLimitInfo = new CreditLimitInfo();
                    m_CreditLimitInfo.PropertyChanged += m_CreditLimitInfo_PropertyChanged;
                }
                return m_CreditLimitInfo;

            }
            set
            {
                if (m_CreditLimitInfo != value)
                {
                    // Unhooking the old instance first stops it from reporting into this client
                    // after replacement. Setting null leaves the field empty until the next read
                    // creates a fresh instance. The setter itself raises no notice; only changes
                    // inside the held instance do.
                    if (m_CreditLimitInfo != null)
                        m_CreditLimitInfo.PropertyChanged -= m_CreditLimitInfo_PropertyChanged;
                    m_CreditLimitInfo = value;
                    if (m_CreditLimitInfo != null)
                        m_CreditLimitInfo.PropertyChanged += m_CreditLimitInfo_PropertyChanged;
                }
            }
        }

        private int? m_InvoiceTemplateId;
        public int? InvoiceTemplateId
        {
            get { return m_InvoiceTemplateId; }
            set
            {
                if (m_InvoiceTemplateId != value)
                {
                    m_InvoiceTemplateId = value;
                    NotifyPropertyChanged("InvoiceTemplateId");
                }
            }
        }

        private int? m_AccountStatementTemplateId;
        public int? AccountStatementTemplateId
        {
            get { return m_AccountStatementTemplateId; }
            set
            {
                if (m_AccountStatementTemplateId != value)
                {
                    m_AccountStatementTemplateId = value;
                    NotifyPropertyChanged("AccountStatementTemplateId");
                }
            }
        }

        private int? m_InvoiceProjectReportTemplateId;
        public int? InvoiceProjectReportTemplateId
        {
            get { return m_InvoiceProjectReportTemplateId; }
            set
            {
                if (m_InvoiceProjectReportTemplateId != value)
                {
                    m_InvoiceProjectReportTemplateId = value;
                    NotifyPropertyChanged("InvoiceProjectReportTemplateId");
                }
            }
        }

        private bool m_ManageAccountStatement;
        public bool ManageAccountStatement
        {
            get { return m_ManageAccountStatement; }
            set
            {
                if (m_ManageAccountStatement != value)
                {
                    m_ManageAccountStatement = value;
                    NotifyPropertyChanged("ManageAccountStatement");
                }
            }
        }

        private string m_InvoiceNote;
        public string InvoiceNote
        {
            get { return m_InvoiceNote; }
            set
            {
                if (m_InvoiceNote != value)
                {
                    m_InvoiceNote = value;
                    NotifyPropertyChanged("InvoiceNote");
                }
            }
        }

        private int? m_FeeLevelId;
        public int? FeeLevelId
        {
            get { return m_FeeLevelId; }
            set
            {
                if (m_FeeLevelId != value)
                {
                    m_FeeLevelId = value;
                    NotifyPropertyChanged("FeeLevelId");
                }
            }
        }

        private bool m_RestrictFeeLevel;
        public bool RestrictFeeLevel
        {
            get { return m_RestrictFeeLevel; }
            set
            {
                if (m_RestrictFeeLevel != value)
                {
                    m_RestrictFeeLevel = value;
                    NotifyPropertyChanged("RestrictFeeLevel");
                }
            }
        }

        /// <summary>
        /// Any property change inside CreditLimitInfo, whatever its name, is reported as one change
        /// of CreditLimitInfo, so listeners must reread the whole object.
        /// </summary>
        void m_CreditLimitInfo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("CreditLimitInfo");
        }
    }

    /// <summary>
    /// Hands its base a delegate that builds a new, empty Client each time it is called.
    /// </summary>
    class ClientFactory : MetaDataFactoryRegister<Client>
    {
        public ClientFactory()
            : base(() => new Client())
        { }
    }
}
