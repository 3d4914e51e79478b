/*
 * View that holds one ConflictReportItem and shows it through a preview control bound to this
 * view, so the control reads the item through Conflict.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    public class ConflictOfInterestPreviewView : JCCoreView
    {
        #region Fields

        private ConflictReportItem m_Conflict;

        #endregion

        #region Constructors

        public ConflictOfInterestPreviewView(ConflictReportItem conflict, Context context = null, JCContainerManager containerManager = null)
            : base(context, containerManager)
        {
            m_Conflict = conflict;
        }
        #endregion

        #region Methods

        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
            System.Windows.FrameworkElement control = new JCConflictOfInterestPreviewControl();
            // The control's bindings go through this view, so replacing Conflict later updates
            // what the control shows.
            control.DataContext = this;
            return control;
        }

        #endregion

        #region Properties

        public ConflictReportItem Conflict
        {
            get
            {
                return m_Conflict;
            }
            set
            {
                // Change notice is raised only when a different reference is assigned; setting the
                // same item again does nothing.
                if (m_Conflict != value)
                {
                    m_Conflict = value;
                    NotifyPropertyChanged();
                }
            }
        }
        #endregion
    }
}
