/*
 * Builds a matter wizard view whose model is an ExternalMatterWizardModel for a given source
 * matter id; the base constructor gets null as its third argument.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    public class ExternalMatterWizardView : MatterWizardView
    {
        private int m_FromMatterId;

        public ExternalMatterWizardView(Context context, int fromMatterId, int? matterType = null, JCContainerManager containerManager = null) : base(context, matterType, null, containerManager)
        {
            m_FromMatterId = fromMatterId;
        }


        /// <summary>
        /// Supplies the wizard model from the stored source matter id and the inherited
        /// m_MatterType.
        /// </summary>
        protected override MatterWizardModel CreateMatterWizardModel()
        {
            return new ExternalMatterWizardModel(Context, m_FromMatterId, m_MatterType);
        }
    }
}
