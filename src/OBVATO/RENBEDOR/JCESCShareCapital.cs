/*
 * Holds a share capital entry as a free-text description plus a flag marking it not applicable.
 * Each setter raises a change event only when the value actually changes.
 */
namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Summary description for JCESCShareCapital.
    /// </summary>
	public class JCESCShareCapital : JCESCObject
    {
        /// <summary>
        /// Starts as true, so a new instance counts as not applicable until a caller clears the
        /// flag.
        /// </summary>
        bool m_NotApplicable = true;
        string m_Txt;

        public JCESCShareCapital()
        {
        }

        public bool NotApplicable
        {
            get { return m_NotApplicable; }
            set
            {
                if (m_NotApplicable != value) 
                { 
                    m_NotApplicable = value; 
                    NotifyPropertyChanged("NotApplicable"); 
                }
            }
        }
        /// <summary>
        /// Free text for the share capital; it stays null until set, whatever NotApplicable holds.
        /// </summary>
        public string Txt
        {
            get { return m_Txt; }
            set
            {
                if (m_Txt != value) 
                { 
                    m_Txt = value; 
                    NotifyPropertyChanged("Txt"); 
                }
            }
        }
    }    
}
