using System;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Data of a Maitre import request: who asked for it and when, its number and status, what it
    /// read and the matter created from it.
    /// </summary>
    public class ImportMaitreBaseMetaData : BaseMetaData
    {
        private int m_OrderByActorId;
        private DateTime? m_OrderDate;
        private string m_OrderNumber;
        private int m_OrderStatus;
        private int m_ImportedMatterId;
        private ImportMaitreResult m_Result;

        public int OrderByActorId
        {
            get { return m_OrderByActorId; }
            set
            {
                if (m_OrderByActorId != value)
                {
                    m_OrderByActorId = value;
                    NotifyPropertyChanged("OrderByActorId");
                }
            }
        }
        public DateTime? OrderDate
        {
            get { return m_OrderDate; }
            set
            {
                if (m_OrderDate != value)
                {
                    m_OrderDate = value;
                    NotifyPropertyChanged("OrderDate");
                }
            }
        }
        public string OrderNumber
        {
            get { return m_OrderNumber; }
            set
            {
                if (m_OrderNumber != value)
                {
                    m_OrderNumber = value;
                    NotifyPropertyChanged("OrderNumber");
                }
            }
        }
        /// <summary>
        /// A JCRequestStatus value.
        /// </summary>
        public int OrderStatus
        {
            get { return m_OrderStatus; }
            set
            {
                if (m_OrderStatus != value)
                {
                    m_OrderStatus = value;
                    NotifyPropertyChanged("OrderStatus");
                }
            }
        }
        /// <summary>
        /// The matter created from the import; 0 until then.
        /// </summary>
        public int ImportedMatterId
        {
            get { return m_ImportedMatterId; }
            set
            {
                if (m_ImportedMatterId != value)
                {
                    m_ImportedMatterId = value;
                    NotifyPropertyChanged("ImportedMatterId");
                }
            }
        }
        /// <summary>
        /// What the import read; null until it is read.
        /// </summary>
        public ImportMaitreResult Result
        {
            get { return m_Result; }
            set
            {
                if (m_Result != value)
                {
                    m_Result = value;
                    NotifyPropertyChanged("Result");
                }
            }
        }
    }

    /// <summary>
    /// Lets the stored JSON of an ImportMaitreBaseMetaData be read back as one.
    /// </summary>
    public class ImportMaitreBaseMetaDataFactory : MetaDataFactoryRegister<ImportMaitreBaseMetaData>
    {
        public ImportMaitreBaseMetaDataFactory()
            : base(() => new ImportMaitreBaseMetaData())
        {
        }
    }
}
