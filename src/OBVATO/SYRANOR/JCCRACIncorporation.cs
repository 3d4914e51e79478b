using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// Base of an incorporation filing sent through the filing service (Quebec or federal): its reference numbers, annexes, sending and final documents.
    /// </summary>
    public class JCCRACIncorporation : REQObject
    {
        private string m_RefNumber;
        private string m_SYRANORRefNumber;
        private string m_GovRefNumber;
        private bool m_UserSelectSendToSYRANOR;
        private bool m_NoAnnexeChecked;
        private DateTime? m_SYRANORCreatedIncoDate;
        private DateTime? m_IncorporationSended;
        private List<JCCRACAnnexe> m_Annexes;
        private List<string> m_FinalDocument;

        /// <summary>
        /// Hooks the changes of the child objects so they are raised as changes of the filing; the
        /// base holds none, the filings of each jurisdiction hook theirs.
        /// </summary>
        public virtual void setPropertyChanged()
        {
        }

        /// <summary>
        /// Undoes setPropertyChanged.
        /// </summary>
        public virtual void removePropertyChanged()
        {
        }

        /// <summary>
        /// Reference of the filing at the firm (the matter number).
        /// </summary>
        public string RefNumber
        {
            get { return m_RefNumber; }
            set
            {
                if (m_RefNumber != value)
                {
                    m_RefNumber = value;
                    NotifyPropertyChanged("RefNumber");
                }
            }
        }
        /// <summary>
        /// Number the filing service gave the incorporation.
        /// </summary>
        public string SYRANORRefNumber
        {
            get { return m_SYRANORRefNumber; }
            set
            {
                if (m_SYRANORRefNumber != value)
                {
                    m_SYRANORRefNumber = value;
                    NotifyPropertyChanged("SYRANORRefNumber");
                }
            }
        }
        /// <summary>
        /// Number the government registry gave the incorporation.
        /// </summary>
        public string GovRefNumber
        {
            get { return m_GovRefNumber; }
            set
            {
                if (m_GovRefNumber != value)
                {
                    m_GovRefNumber = value;
                    NotifyPropertyChanged("GovRefNumber");
                }
            }
        }
        /// <summary>
        /// Set when the filing service is to file with the government; otherwise the firm files itself.
        /// </summary>
        public bool UserSelectSendToSYRANOR
        {
            get { return m_UserSelectSendToSYRANOR; }
            set
            {
                if (m_UserSelectSendToSYRANOR != value)
                {
                    m_UserSelectSendToSYRANOR = value;
                    NotifyPropertyChanged("UserSelectSendToSYRANOR");
                }
            }
        }
        /// <summary>
        /// Set when the incorporation has no annexes to send.
        /// </summary>
        public bool NoAnnexeChecked
        {
            get { return m_NoAnnexeChecked; }
            set
            {
                if (m_NoAnnexeChecked != value)
                {
                    m_NoAnnexeChecked = value;
                    NotifyPropertyChanged("NoAnnexeChecked");
                }
            }
        }
        /// <summary>
        /// When the filing service accepted the incorporation and its annexes.
        /// </summary>
        public DateTime? SYRANORCreatedIncoDate
        {
            get { return m_SYRANORCreatedIncoDate; }
            set
            {
                if (m_SYRANORCreatedIncoDate != value)
                {
                    m_SYRANORCreatedIncoDate = value;
                    NotifyPropertyChanged("SYRANORCreatedIncoDate");
                }
            }
        }
        /// <summary>
        /// When the incorporation was sent to be filed.
        /// </summary>
        public DateTime? IncorporationSended
        {
            get { return m_IncorporationSended; }
            set
            {
                if (m_IncorporationSended != value)
                {
                    m_IncorporationSended = value;
                    NotifyPropertyChanged("IncorporationSended");
                }
            }
        }
        /// <summary>
        /// The documents sent with the articles (share capital, restrictions...). Created empty when read before being set.
        /// </summary>
        public List<JCCRACAnnexe> Annexes
        {
            get
            {
                if (m_Annexes == null)
                    m_Annexes = new List<JCCRACAnnexe>();
                return m_Annexes;
            }
            set
            {
                if (m_Annexes != value)
                {
                    m_Annexes = value;
                    NotifyPropertyChanged("Annexes");
                }
            }
        }
        /// <summary>
        /// File names of the documents received once the corporation is incorporated. Created empty when read before being set.
        /// </summary>
        public List<string> FinalDocument
        {
            get
            {
                if (m_FinalDocument == null)
                    m_FinalDocument = new List<string>();
                return m_FinalDocument;
            }
            set
            {
                if (m_FinalDocument != value)
                {
                    m_FinalDocument = value;
                    NotifyPropertyChanged("FinalDocument");
                }
            }
        }
    }
}
