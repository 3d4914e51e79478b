using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// One combination of classification items (an item of each classification that the subject of a
    /// form group names) on which forms depend, and whether it is chosen.
    /// </summary>
    public class FormDependencySelectionModel : JCBaseModel
    {
        private bool m_IsSelected;

        public FormDependencySelectionModel(int[] values, bool isSelected)
        {
            Values = values ?? new int[0];
            m_IsSelected = isSelected;
        }

        /// <summary>
        /// The ids of the classification items of the combination.
        /// </summary>
        public int[] Values { get; private set; }

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                if (m_IsSelected != value)
                {
                    m_IsSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }
    }
}
