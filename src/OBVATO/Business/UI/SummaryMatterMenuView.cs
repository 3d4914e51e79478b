/*
 * Provides the "Sommaire" menu view for a matter. It keeps the MatterModel given at construction
 * and creates a MatterEditView from it on first use, using that view's control as its default
 * display. Opening an item first checks the edit view for concurrent changes before the base
 * behaviour runs.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    public class SummaryMatterMenuView : OBVATO.Core.UI.JCStandardMenuView
    {
        private MatterEditView m_MatterEditView;
        public SummaryMatterMenuView(OBVATO.Business.Model.MatterModel matter, Context context, ContainerModel containerModel) : base("Sommaire", new JCIcon("SummaryIcon"), context, containerModel)
        {
            m_Matter = matter;
        }

        private OBVATO.Business.Model.MatterModel m_Matter;

        public MatterEditView MatterEditView
        {
            get
            {
                if (m_MatterEditView == null)
                {
                    // Created once through the factory with this view's context and container
                    // manager, then reused.
                    m_MatterEditView = MatterEditView.Create(m_Matter, Context, ContainerManager);
                }
                return m_MatterEditView;
            }
        }

        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
            return this.MatterEditView.ControlView;
        }

        public override void OpenItem(object parameter)
        {
            // The concurrency check runs before the base open, and reading MatterEditView here
            // creates the edit view if needed.
            this.MatterEditView.CheckConcurrentChange();
            base.OpenItem(parameter);

        }
    }
}
