/*
 * Two small models built on JCBaseModel, each pairing an intervenor id with either one email id or
 * one address id. Each setter assigns and notifies only when the value differs.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.MetaData
{
    /// <summary>
    /// Pairs an intervenor id with an email id and carries three flags set independently of one
    /// another. Nothing here keeps IsTo and IsCC exclusive, so both may be true, or both false.
    /// </summary>
    public class MatterInvoiceEmail : JCBaseModel
    {
        private int? m_IntervenorId;
        public int? IntervenorId
        {
            get { return m_IntervenorId; }
            set
            {
                // Lifted comparison on int?: null to null raises nothing, while null to a number,
                // or back, notifies.
                if (m_IntervenorId != value)
                {
                    m_IntervenorId = value;
                    NotifyPropertyChanged("IntervenorId");
                }
            }
        }

        private int? m_EmailId;
        public int? EmailId
        {
            get { return m_EmailId; }
            set
            {
                if (m_EmailId != value)
                {
                    m_EmailId = value;
                    NotifyPropertyChanged("EmailId");
                }
            }
        }

        private bool m_IsTo;
        public bool IsTo
        {
            get { return m_IsTo; }
            set
            {
                if (m_IsTo != value)
                {
                    m_IsTo = value;
                    NotifyPropertyChanged("IsTo");
                }
            }
        }

        private bool m_IsCC;
        public bool IsCC
        {
            get { return m_IsCC; }
            set
            {
                if (m_IsCC != value)
                {
                    m_IsCC = value;
                    NotifyPropertyChanged("IsCC");
                }
            }
        }

        /// <summary>
        /// Independent of IsTo and IsCC; changing one flag never touches another.
        /// </summary>
        private bool m_IsJZNotification;
        public bool IsJZNotification
        {
            get { return m_IsJZNotification; }
            set
            {
                if (m_IsJZNotification != value)
                {
                    m_IsJZNotification = value;
                    NotifyPropertyChanged("IsJZNotification");
                }
            }
        }
    }

    /// <summary>
    /// Both ids are nullable and unchecked against each other, so a record may hold either, both or
    /// neither.
    /// </summary>
    public class MatterInvoiceAddress : JCBaseModel
    {
        private int? m_IntervenorId;
        public int? IntervenorId
        {
            get { return m_IntervenorId; }
            set
            {
                if (m_IntervenorId != value)
                {
                    m_IntervenorId = value;
                    NotifyPropertyChanged("IntervenorId");
                }
            }
        }

        private int? m_AddressId;
        public int? AddressId
        {
            get { return m_AddressId; }
            set
            {
                // Same guard as the email model: assigning the id already held raises no notice.
                if (m_AddressId != value)
                {
                    m_AddressId = value;
                    NotifyPropertyChanged("AddressId");
                }
            }
        }
    }
}
