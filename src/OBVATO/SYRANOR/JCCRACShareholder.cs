/*
 * Holds one shareholder's values as bindable properties: each setter stores its field and then
 * raises a change notification under the property's own name, so bound views refresh.
 */
using OBVATO.SYRANOR;
using System.Windows;
using OBVATO.Utilities.Sources;
using OBVATO.Utilities;
using OBVATO.Core;



namespace OBVATO.SYRANOR
{
    public class JCCRACShareholder : REQObject
    {

        private bool m_HasSharesMajority = false;
        /// <summary>
        /// Rank starts at 1 rather than 0 for a new instance.
        /// </summary>
        private int m_Rank =1;
        private bool m_REQExclude = false;


        public bool HasSharesMajority
        {
            get
            {
                return m_HasSharesMajority;
            }

            // Raises the notification on every assignment, even when the value is unchanged,
            // unlike REQExclude.
            set
            {
                m_HasSharesMajority = value;
                NotifyPropertyChanged("HasSharesMajority");
            }
        }
        public int Rank
        {
            get
            {
                return m_Rank;
            }

            set
            {
                m_Rank = value;
                NotifyPropertyChanged("Rank");
            }
        }

        public bool REQExclude
        {
            get
            {
                return m_REQExclude;
            }

            set
            {
                // Skips unchanged values, so no notification fires for them.
                if(m_REQExclude != value)
                {
                    m_REQExclude = value;
                    NotifyPropertyChanged("REQExclude");
                }
               
            }
        }
    }
    
   

}
