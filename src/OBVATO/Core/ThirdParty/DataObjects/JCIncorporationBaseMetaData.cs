using System;
using System.Collections.Generic;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Data of an incorporation request: the corporation and matter, when it was sent, the step reached, and the filing itself.
    /// </summary>
    public class JCIncorporationBaseMetaData : BaseMetaData
    {
        private int m_ActorId;
        private int m_MatterId;
        private DateTime? m_Sended;
        private int m_IncoStatus;
        private BaseMetaData m_Incorporation;

        public int ActorId
        {
            get { return m_ActorId; }
            set
            {
                if (m_ActorId != value)
                {
                    m_ActorId = value;
                    NotifyPropertyChanged("ActorId");
                }
            }
        }
        public int MatterId
        {
            get { return m_MatterId; }
            set
            {
                if (m_MatterId != value)
                {
                    m_MatterId = value;
                    NotifyPropertyChanged("MatterId");
                }
            }
        }
        public DateTime? Sended
        {
            get { return m_Sended; }
            set
            {
                if (m_Sended != value)
                {
                    m_Sended = value;
                    NotifyPropertyChanged("Sended");
                }
            }
        }
        /// <summary>
        /// A JCIncorporationState value.
        /// </summary>
        public int IncoStatus
        {
            get { return m_IncoStatus; }
            set
            {
                if (m_IncoStatus != value)
                {
                    m_IncoStatus = value;
                    NotifyPropertyChanged("IncoStatus");
                }
            }
        }
        /// <summary>
        /// The filing (JCESCOntarioIncorporation, JCCRACQuebecIncorporation or JCCRACFederalIncorporation).
        /// </summary>
        public BaseMetaData Incorporation
        {
            get { return m_Incorporation; }
            set
            {
                if (m_Incorporation != value)
                {
                    m_Incorporation = value;
                    NotifyPropertyChanged("Incorporation");
                }
            }
        }
    }

    /// <summary>
    /// Lets the stored JSON of a JCIncorporationBaseMetaData be read back as one.
    /// </summary>
    public class JCIncorporationBaseMetaDataFactory : MetaDataFactoryRegister<JCIncorporationBaseMetaData>
    {
        public JCIncorporationBaseMetaDataFactory()
            : base(() => new JCIncorporationBaseMetaData())
        {
        }
    }
}
