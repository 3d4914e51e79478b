/*
 * Tracks a count of attempts and an optional time for the next one, raising a change notification
 * per property only when its setter receives a different value.
 */
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.MetaData
{
    public class InitiatedUserChange : JCBaseModel
    {
        #region Fields
        private int m_NumTries;
        private DateTime? m_NextTry;
        #endregion

        #region Properties
        public int NumTries
        {
            get
            {
                return m_NumTries;
            }
            set
            {
                if(m_NumTries != value)
                {
                    m_NumTries = value;
                    NotifyPropertyChanged("NumTries");
                }
            }
        }

        public DateTime? NextTry
        {
            get
            {
                return m_NextTry;
            }
            set
            {
                // Nullable comparison treats null and any date as unequal, so clearing NextTry to
                // null notifies, while setting null over null does not.
                if(m_NextTry != value)
                {
                    m_NextTry = value;
                    NotifyPropertyChanged("NextTry");
                }
            }
        }
        #endregion
    }
}
