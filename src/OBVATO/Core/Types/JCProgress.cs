using System.Threading;
using OBVATO.Utilities;

namespace OBVATO.Core.Types
{
    /// <summary>
    /// The progress of a long task, shown by a progress bar: Value out of Maximum, with a
    /// description and details. The task may run on another thread than the display.
    /// </summary>
    public class JCProgress : JCBaseModel, IJCProgress
    {
        private long m_Maximum;
        private long m_Value;
        private string m_Description;
        private string m_Details;

        public long Maximum
        {
            get { return Interlocked.Read(ref m_Maximum); }
            set
            {
                if (Interlocked.Exchange(ref m_Maximum, value) != value)
                    NotifyPropertyChanged(nameof(Maximum));
            }
        }

        public long Value
        {
            get { return Interlocked.Read(ref m_Value); }
            set
            {
                if (Interlocked.Exchange(ref m_Value, value) != value)
                    NotifyPropertyChanged(nameof(Value));
            }
        }

        public string Description
        {
            get { return m_Description; }
            set
            {
                if (m_Description != value)
                {
                    m_Description = value;
                    NotifyPropertyChanged(nameof(Description));
                }
            }
        }

        public string Details
        {
            get { return m_Details; }
            set
            {
                if (m_Details != value)
                {
                    m_Details = value;
                    NotifyPropertyChanged(nameof(Details));
                }
            }
        }

        /// <summary>
        /// Adds one to Value; texts given replace the current ones.
        /// </summary>
        public void IncrementValue(string description = null, string details = null)
        {
            if (description != null)
                Description = description;
            if (details != null)
                Details = details;
            Interlocked.Increment(ref m_Value);
            NotifyPropertyChanged(nameof(Value));
        }

        /// <summary>
        /// Back to zero, with a new description when one is given; the details are cleared.
        /// </summary>
        public void Reset(string description = null)
        {
            Value = 0;
            Details = null;
            if (description != null)
                Description = description;
        }
    }
}
