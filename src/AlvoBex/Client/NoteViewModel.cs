/*
 * Note shown on the client; Value and Date call NotifyPropertyChanged when they change, while Id
 * does not.
 */
using System;
using OBVATO.Utilities;


namespace AlvoBex.Client
{
    public class NoteViewModel : JCBaseModel
    {
        public int Id { get; set; }
        private string m_Value;
        public string Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                if (m_Value != value)
                {
                    m_Value = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private DateTime? m_Date;
        public DateTime? Date
        {
            get
            {
                return m_Date;
            }
            set
            {
                // Lifted comparison on DateTime?: null against null counts as equal, so clearing
                // an already empty date is silent, while null against a date counts as a change.
                if (m_Date != value)
                {
                    m_Date = value;
                    NotifyPropertyChanged();
                }
            }
        }
    }
}
