using System;
using OBVATO.Utilities;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Data of a request to an outside service that follows its order: its status and kind (the
    /// service's own codes, kept as ints), when and by whom it was ordered, and the order's number.
    /// The request list (IndexedRequest) shows the status, date, number and orderer.
    /// </summary>
    public class RequestBaseMetaData : BaseMetaData
    {
        private int m_OrderStatus;
        private int m_OrderType;
        private DateTime? m_OrderDate;
        private int m_OrderByActorId;
        private string m_OrderNumber;

        public int OrderStatus
        {
            get { return m_OrderStatus; }
            set
            {
                if (m_OrderStatus != value)
                {
                    m_OrderStatus = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public int OrderType
        {
            get { return m_OrderType; }
            set
            {
                if (m_OrderType != value)
                {
                    m_OrderType = value;
                    NotifyPropertyChanged();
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
                    NotifyPropertyChanged();
                }
            }
        }

        public int OrderByActorId
        {
            get { return m_OrderByActorId; }
            set
            {
                if (m_OrderByActorId != value)
                {
                    m_OrderByActorId = value;
                    NotifyPropertyChanged();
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
                    NotifyPropertyChanged();
                }
            }
        }
    }
}
