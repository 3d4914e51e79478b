using OBVATO.Core.LawyerInfoWebAccess;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The lawyer shown in the preview of the existing-lawyers list; the list swaps Data as the
    /// selection changes so the preview keeps its bindings.
    /// </summary>
    public class JCExistingLawyerModel : JCBaseModel
    {
        private Lawyer m_Data;

        public JCExistingLawyerModel(Lawyer lawyer)
        {
            m_Data = lawyer;
        }

        public Lawyer Data
        {
            get { return m_Data; }
            set
            {
                if (m_Data != value)
                {
                    m_Data = value;
                    NotifyPropertyChanged(nameof(Data));
                }
            }
        }
    }
}
