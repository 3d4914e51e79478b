/*
 * One row of the filter management list. The key, names and group data are set once from a filter,
 * and Checked is the only property that raises a change notice. This lets a check box track the
 * tick state while JCManageFiltersView reads the ticked keys on save.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    public class JCManageFitlerItemView : JCBaseModel
    {
        private bool m_Checked;

        public JCManageFitlerItemView()
        {
        }

        public string Key
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string GroupKey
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
                if (m_Checked != value)
                {
                    m_Checked = value;
                    NotifyPropertyChanged("Checked");
                }
            }
        }
    }
}
