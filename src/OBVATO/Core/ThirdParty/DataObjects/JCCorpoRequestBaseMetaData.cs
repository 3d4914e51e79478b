using System;
using System.Collections.Generic;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Data of a registry request (CorpoRequestData): who ordered it and when, the service's number, its status, type and jurisdiction, and the data of its kind (Data).
    /// </summary>
    public class JCCorpoRequestBaseMetaData : BaseMetaData
    {
        private int m_EmployeeId;
        private DateTime? m_Ordered;
        private string m_ServiceRefNumber;
        private int m_RequestStatus;
        private int m_RequestType;
        private string m_JuridictionAbbrev;
        private BaseMetaData m_Data;

        public int EmployeeId
        {
            get { return m_EmployeeId; }
            set
            {
                if (m_EmployeeId != value)
                {
                    m_EmployeeId = value;
                    NotifyPropertyChanged("EmployeeId");
                }
            }
        }
        public DateTime? Ordered
        {
            get { return m_Ordered; }
            set
            {
                if (m_Ordered != value)
                {
                    m_Ordered = value;
                    NotifyPropertyChanged("Ordered");
                }
            }
        }
        public string ServiceRefNumber
        {
            get { return m_ServiceRefNumber; }
            set
            {
                if (m_ServiceRefNumber != value)
                {
                    m_ServiceRefNumber = value;
                    NotifyPropertyChanged("ServiceRefNumber");
                }
            }
        }
        /// <summary>
        /// A JCRequestStatus value.
        /// </summary>
        public int RequestStatus
        {
            get { return m_RequestStatus; }
            set
            {
                if (m_RequestStatus != value)
                {
                    m_RequestStatus = value;
                    NotifyPropertyChanged("RequestStatus");
                }
            }
        }
        /// <summary>
        /// A JCRequestType value.
        /// </summary>
        public int RequestType
        {
            get { return m_RequestType; }
            set
            {
                if (m_RequestType != value)
                {
                    m_RequestType = value;
                    NotifyPropertyChanged("RequestType");
                }
            }
        }
        /// <summary>
        /// Abbreviation of the province, lower case; empty for federal or all jurisdictions.
        /// </summary>
        public string JuridictionAbbrev
        {
            get { return m_JuridictionAbbrev; }
            set
            {
                if (m_JuridictionAbbrev != value)
                {
                    m_JuridictionAbbrev = value;
                    NotifyPropertyChanged("JuridictionAbbrev");
                }
            }
        }
        /// <summary>
        /// The data of the kind of request (incorporation, name search...).
        /// </summary>
        public BaseMetaData Data
        {
            get { return m_Data; }
            set
            {
                if (m_Data != value)
                {
                    m_Data = value;
                    NotifyPropertyChanged("Data");
                }
            }
        }
    }

    /// <summary>
    /// Lets the stored JSON of a JCCorpoRequestBaseMetaData be read back as one.
    /// </summary>
    public class JCCorpoRequestBaseMetaDataFactory : MetaDataFactoryRegister<JCCorpoRequestBaseMetaData>
    {
        public JCCorpoRequestBaseMetaDataFactory()
            : base(() => new JCCorpoRequestBaseMetaData())
        {
        }
    }
}
