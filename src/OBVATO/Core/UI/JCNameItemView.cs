/*
 * A selectable name row. Name and GroupName are plain properties, while Checked raises a change
 * notice only when its value actually differs, so bound check boxes stay in step without redundant
 * notices.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    public class JCNameItemView : JCBaseModel
    {
        private bool m_Checked;

        public JCNameItemView()
        {
        }

        public string Name
        {
            get;
            set;
        }

        public string GroupName
        {
            get;
            set;
        }

        public bool Checked
        {
            get
            {
                return m_Checked;
            }
            set
            {
                if(m_Checked != value)
                {
                    m_Checked = value;
                    NotifyPropertyChanged("Checked");
                }
            }
        }
    }
}
