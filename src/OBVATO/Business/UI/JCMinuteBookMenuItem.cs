/*
 * Builds the minute book menu entry, which opens the corporate book register for the stored
 * corporation info model and matter.
 */
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    public class JCMinuteBookMenuItem : JCReportBaseMenuModel
    {
        public JCMinuteBookMenuItem(JCCorporationInfoModel corporationInfoModel, OBVATO.Core.DataObjects.Matter matterRef, OBVATO.Core.DataObjects.Context context, OBVATO.Core.UI.JCContainerManager containerManager = null)
            : base(corporationInfoModel, UIStrings.MenuMinuteRegisters, context, containerManager)
        {
            Icon = new JCIcon("SocietyBookIcon");
            DoCommand = new RelayCommand(x =>
            {
                Do(x);
            });
            m_CorpoInfoModel = CorporationInfoModel;
            m_MatterRef = matterRef;
        }

        /// <summary>
        /// Each run selects the entry and toggles its expansion before checking anything, so the
        /// toggle happens even when the error shows. Without a corporation info model or a matter
        /// it shows an error and opens nothing; otherwise it puts a new register model's control in
        /// the container.
        /// </summary>
        private void Do(object parameter)
        {
            this.IsSelected = true;
            this.IsExpanded = !this.IsExpanded;
            if (m_CorpoInfoModel == null || m_MatterRef == null)
            {
                JCMsgBox.ShowError(BUIStrings.UnableToFindCorpoInfos);
                return;
            }
            this.ContainerManager.SetContent(new JCCorporateBookRegisterModel(m_CorpoInfoModel.Data, m_MatterRef, ContainerManager).ControlView);
        }

        JCCorporationInfoModel m_CorpoInfoModel;
        OBVATO.Core.DataObjects.Matter m_MatterRef ;
    }
}
