/*
 * Holds the language choice for a corporation filing and keeps a single-letter Language code in
 * step with the IsFrench flag.
 */
namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Summary description for JCESCCorporationInfo.
    /// </summary>
    public class JCESCCorporationInfo : JCESCObject
    {
        string m_Language ;
        bool m_IsFrench ;

        public JCESCCorporationInfo()
        {
             // Sets Language to "E" from the start, because the IsFrench setter writes the code
             // even when the flag is already false.
             IsFrench = false;
        }
        public string Language
        {
            get { return m_Language; }
            set 
            { 
                if (m_Language != value) { m_Language = value; NotifyPropertyChanged("Language"); }
            }
        }
        public bool IsFrench
        {
            get { return m_IsFrench; }
            set
            {
                // Writes Language first, so listeners see the new code, "F" for French and "E"
                // otherwise, before the flag changes. The Language setter raises its event only
                // when the code actually differs.
                if (value)
                    Language = "F";
                else Language = "E";
                m_IsFrench = value;
                // Raised on every set, even when the value has not changed, unlike the other
                // properties.
                NotifyPropertyChanged("IsFrench");
            }
        }
    }

}
