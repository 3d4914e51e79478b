/*
 * Bindable state for one task: a name and a completion flag. Each setter stores the value and
 * raises a change notice only when the new value differs, so bound views update once per real
 * change.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    public class JCTaskModel :JCBaseModel
    {
        private string m_TaskName = null;
        private bool m_IsCompleted = false;

        public JCTaskModel()
        {
        }

        public string TaskName
        {
            get
            {
                return m_TaskName;
            }
            set
            {
                if(m_TaskName != value)
                {
                    m_TaskName = value;
                    NotifyPropertyChanged("TaskName");
                }
            }
        }

        public bool IsCompleted
        {
            get
            {
                return m_IsCompleted;
            }
            set
            {
                if(m_IsCompleted != value)
                {
                    m_IsCompleted = value;
                    NotifyPropertyChanged("IsCompleted");
                }
            }
        }
    }
}
