/*
 * Holds a matter's invoicing parameters: templates, tax group, office tax choice, note, addresses,
 * emails, payers mode and fee level settings. Three members are composite: CreditLimitInfo and the
 * two invoice collections. Each is built on first read, and this object subscribes to its change
 * event, so an edit inside it re-raises a notification under the owning property's name. Setters
 * move the handler from the old instance to the new one, so only the current instance drives
 * notifications.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using Newtonsoft.Json;
using System;

namespace OBVATO.Core.MetaData
{
    public class MatterParameterBaseMetaData : BaseMetaData
    {
        /// <summary>
        /// Built empty on first read with the handler attached. That creation raises no
        /// CreditLimitInfo notification, since only the setter and the handler call
        /// NotifyPropertyChanged.
        /// </summary>
        private CreditLimitInfo m_CreditLimitInfo;
        public CreditLimitInfo CreditLimitInfo 
        {   get 
            {
                if(m_CreditLimitInfo == null)
                {
                    m_CreditLimitInfo = new CreditLimitInfo();
                    m_CreditLimitInfo.PropertyChanged += m_CreditLimitInfo_PropertyChanged;
                }
                return m_CreditLimitInfo;
            }
            // Detaching first stops a replaced instance from still raising CreditLimitInfo here.
            // Assigning null leaves nothing hooked, and the next read builds and hooks a fresh
            // empty instance.
            set {
                if (m_CreditLimitInfo != value) {
                    if(m_CreditLimitInfo != null)
                    {
                        m_CreditLimitInfo.PropertyChanged -= m_CreditLimitInfo_PropertyChanged;
                    }
                    m_CreditLimitInfo = value;
                    if (m_CreditLimitInfo != null)
                    {
                        m_CreditLimitInfo.PropertyChanged += m_CreditLimitInfo_PropertyChanged;
                    }
                    NotifyPropertyChanged("CreditLimitInfo");
                } 
            } 
        }

        private int? m_InvoiceTemplateId;
        public int? InvoiceTemplateId { get { return m_InvoiceTemplateId; } set { if (m_InvoiceTemplateId != value) { m_InvoiceTemplateId = value; NotifyPropertyChanged("InvoiceTemplateId"); } } }

        private int? m_InvoiceProjectTemplateId;
        public int? InvoiceProjectTemplateId { get { return m_InvoiceProjectTemplateId; } set { if (m_InvoiceProjectTemplateId != value) { m_InvoiceProjectTemplateId = value; NotifyPropertyChanged("InvoiceProjectTemplateId"); } } }

        private int? m_TaxGroupClassificationItemId;
        /// <summary>
        /// Newtonsoft.Json reads and writes this property under the name TaxGroupId, so stored JSON
        /// uses that key while code uses TaxGroupClassificationItemId.
        /// </summary>
        [JsonProperty(PropertyName = "TaxGroupId")]
        public int? TaxGroupClassificationItemId { get { return m_TaxGroupClassificationItemId; } set { if (m_TaxGroupClassificationItemId != value) { m_TaxGroupClassificationItemId = value; NotifyPropertyChanged("TaxGroupClassificationItemId"); } } }

        /// <summary>
        /// Backing field for UseOfficeTax, whose notification carries the property name
        /// UseOfficeTax. Null, true and false are three distinct states, and moving between any two
        /// of them notifies.
        /// </summary>
        private bool? m_UserOfficeTax;
        public bool? UseOfficeTax { get { return m_UserOfficeTax; } set { if (m_UserOfficeTax != value) { m_UserOfficeTax = value; NotifyPropertyChanged("UseOfficeTax"); } } }

        private string m_InvoiceNote;
        public string InvoiceNote { get { return m_InvoiceNote; } set { if (m_InvoiceNote != value) { m_InvoiceNote = value; NotifyPropertyChanged("InvoiceNote"); } } }

        private ObservableItemCollection<MatterInvoiceAddress> m_InvoiceAddresses;
        /// <summary>
        /// Follows the CreditLimitInfo pattern but listens to the collection's Changed event, so
        /// any Changed from the current collection raises InvoiceAddresses here.
        /// </summary>
        public ObservableItemCollection<MatterInvoiceAddress> InvoiceAddresses 
        { 
            get { 
                if(m_InvoiceAddresses == null)
                {
                    m_InvoiceAddresses = new ObservableItemCollection<MatterInvoiceAddress>();
                    m_InvoiceAddresses.Changed += m_InvoiceAddresses_Changed;
                }
                return m_InvoiceAddresses; 
            } 
            set { 
                if(m_InvoiceAddresses != value)
                {
                    if(m_InvoiceAddresses != null)
                    {
                        m_InvoiceAddresses.Changed -= m_InvoiceAddresses_Changed;
                    }
                    m_InvoiceAddresses = value;
                    if (m_InvoiceAddresses != null)
                    {
                        m_InvoiceAddresses.Changed += m_InvoiceAddresses_Changed;
                    }
                    NotifyPropertyChanged("InvoiceAddresses"); 
                } 
            } 
        }
        
        private bool m_UseJurisZone;
        public bool UseJurisZone { get { return m_UseJurisZone; } set { if (m_UseJurisZone != value) { m_UseJurisZone = value; NotifyPropertyChanged("UseJurisZone"); } } }

        private bool m_UseJurisZoneStatement;
        public bool UseJurisZoneStatement { get { return m_UseJurisZoneStatement; } set { if (m_UseJurisZoneStatement != value) { m_UseJurisZoneStatement = value; NotifyPropertyChanged("UseJurisZoneStatement"); } } }

        private ObservableItemCollection<MatterInvoiceEmail> m_InvoiceEmails;
        /// <summary>
        /// Follows the InvoiceAddresses pattern; a Changed event on the current collection
        /// re-raises InvoiceEmails.
        /// </summary>
        public ObservableItemCollection<MatterInvoiceEmail> InvoiceEmails 
        { 
            get { 
                if(m_InvoiceEmails == null)
                {
                    m_InvoiceEmails = new ObservableItemCollection<MatterInvoiceEmail>();
                    m_InvoiceEmails.Changed += m_InvoiceEmails_Changed;
                }
                return m_InvoiceEmails; 
            } 
            set { 
                if(m_InvoiceEmails != value)
                {
                    if(m_InvoiceEmails != null)
                    {
                        m_InvoiceEmails.Changed -= m_InvoiceEmails_Changed;
                    }
                    m_InvoiceEmails = value;
                    if (m_InvoiceEmails != null)
                    {
                        m_InvoiceEmails.Changed += m_InvoiceEmails_Changed;
                    }
                    NotifyPropertyChanged("InvoiceEmails"); 
                } 
            } 
        }

        private bool m_IsSolidarityPayers;
        public bool IsSolidarityPayers {
            get 
            {
                return m_IsSolidarityPayers;
            } 
            set {
                if (m_IsSolidarityPayers != value) {
                    m_IsSolidarityPayers = value;
                    NotifyPropertyChanged("IsSolidarityPayers");
                } 
            }
        }

        /// <summary>
        /// FeeLevelId, RestrictFeeLevel and UseMatterFeeLevel are stored independently, and nothing
        /// here checks that a restriction has a level set.
        /// </summary>
        private int? m_FeeLevelId;
        public int? FeeLevelId { get { return m_FeeLevelId; } set { if (m_FeeLevelId != value) { m_FeeLevelId = value; NotifyPropertyChanged("FeeLevelId"); } } }

        private bool m_RestrictFeeLevel;
        public bool RestrictFeeLevel { get { return m_RestrictFeeLevel; } set { if (m_RestrictFeeLevel != value) { m_RestrictFeeLevel = value; NotifyPropertyChanged("RestrictFeeLevel"); } } }

        private bool m_UseMatterFeeLevel; 
        public bool UseMatterFeeLevel { get { return m_UseMatterFeeLevel; } set { if (m_UseMatterFeeLevel != value) { m_UseMatterFeeLevel = value; NotifyPropertyChanged("UseMatterFeeLevel"); } } }


        /// <summary>
        /// The three handlers below map each inner change to the owning property's name. They
        /// ignore sender, so they must only be attached to the instance the field currently holds,
        /// which the getters and setters ensure.
        /// </summary>
        private void m_InvoiceEmails_Changed(object sender, EventArgs e)
        {
            NotifyPropertyChanged("InvoiceEmails");
        }

        private void m_InvoiceAddresses_Changed(object sender, EventArgs e)
        {
            NotifyPropertyChanged("InvoiceAddresses");
        }

        /// <summary>
        /// The name of the inner property that changed is dropped, so listeners only learn that
        /// CreditLimitInfo changed.
        /// </summary>
        private void m_CreditLimitInfo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("CreditLimitInfo");
        }
    }
}
