using System;

namespace OBVATO.Core.MetaData
{
    /// <summary>
    /// Holds a trust account's optional start and end dates, optional type and optional linked GL
    /// account id. Each setter raises a change only when the value differs, and a factory registers
    /// empty instances.
    /// </summary>
    public class TrustAccountInfo : BaseMetaData
    {
        private DateTime? m_StartDate;
        public DateTime? StartDate
        {
            get => m_StartDate;
            set
            {
                // Lifted DateTime? comparison: null versus a date is a change, and two dates with
                // equal ticks but different Kind are not. No check keeps EndDate after StartDate.
                if (m_StartDate != value)
                {
                    m_StartDate = value;
                    NotifyPropertyChanged("StartDate");
                }
            }
        }

        private DateTime? m_EndDate;
        public DateTime? EndDate
        {
            get => m_EndDate;
            set
            {
                if (m_EndDate != value)
                {
                    m_EndDate = value;
                    NotifyPropertyChanged("EndDate");
                }
            }
        }

        private TrustAccountType? m_Type;
        public TrustAccountType? Type
        {
            get => m_Type;
            set
            {
                // Nullable enum comparison: null versus any member, including the zero member,
                // counts as a change.
                if (m_Type != value)
                {
                    m_Type = value;
                    NotifyPropertyChanged("Type");
                }

            }
        }

        /// <summary>
        /// The field name differs from the property name; listeners receive
        /// TrustAccountLinkedGLAccount, the name passed below.
        /// </summary>
        private int? m_LinkedGLAccount;
        public int? TrustAccountLinkedGLAccount
        {
            get =>  m_LinkedGLAccount;
            set
            {
                if (m_LinkedGLAccount != value)
                {
                    m_LinkedGLAccount = value;
                    NotifyPropertyChanged("TrustAccountLinkedGLAccount");
                }

            }
        }
    }

    public class TrustAccountInfoFactory : MetaDataFactoryRegister<TrustAccountInfo>
    {
        public TrustAccountInfoFactory()
            : base(() => new TrustAccountInfo())
        {
        }
    }
}
