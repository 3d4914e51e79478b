using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// EN : Represent a SYRANOR Director.
    /// </summary>
    public class JCCRACFedDirector : REQObject
    {

        /// <summary>
        /// Gets the effective date
        /// </summary>
        public DateTime? EffectiveDate
        {
            get;
            set;
        }
        // EN : holds the canadian citizenship status
        private bool m_IsCanadienCitizenship;

        
        /// <summary>
        /// EN : Gets or sets whether the director has the canadian citizenship.
        /// </summary>
        public bool IsCanadienCitizenship
        {
            // The setter notifies on every assignment, even when the value does not change.
            get { return this.m_IsCanadienCitizenship; }
            set
            {
                this.m_IsCanadienCitizenship = value;
                this.NotifyPropertyChanged("IsCanadienCitizenship");
            }
        }

        #region CONSTRUCTORS
        /// <summary>
        /// EN : Class constructor
        /// </summary>
        public JCCRACFedDirector()
        {
          
        }
        #endregion
    }
}
