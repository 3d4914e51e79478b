using System;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// One day of a week of the multi-date time entry: whether a time entry is made on it, and its
    /// time (or quantity for an outlay).
    /// </summary>
    public class MultiWeekTimeEntryDayModel : JCBaseModel
    {
        private bool m_Selected;
        private decimal m_Amount;

        public MultiWeekTimeEntryDayModel(DateTime date, bool selected)
        {
            Date = date;
            m_Selected = selected;
        }

        public DateTime Date { get; private set; }

        public bool Selected
        {
            get { return m_Selected; }
            set
            {
                if (m_Selected != value)
                {
                    m_Selected = value;
                    NotifyPropertyChanged("Selected");
                }
            }
        }

        public decimal Amount
        {
            get { return m_Amount; }
            set
            {
                if (m_Amount != value)
                {
                    m_Amount = value;
                    NotifyPropertyChanged("Amount");
                }
            }
        }
    }
}
