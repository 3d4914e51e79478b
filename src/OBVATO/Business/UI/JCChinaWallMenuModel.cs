/*
 * Tile that opens the China wall dialog for a matter. After the dialog closes, it reloads the
 * matter and closes the container if the matter is now locked.
 */
using OBVATO.Business.Model;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    public class JCChinaWallMenuModel : JCTileItemMenuModel
    {
        public JCChinaWallMenuModel(MatterModel matter, JCContainerManager containerManager = null)
            : base("", matter.Context, containerManager)
        {
            m_Matter = matter;
            SetIcon();
            DoCommand = new NamedRelayCommand(
                    BUIStrings.ChinaWallTitle,
                    x => this.ExecuteEditChinaWall(),
                    x => true,
                    -718,
                    OBVATO.Core.BusinessTools.BTFeaturePermission.Actions.Read);
        }

        private void ExecuteEditChinaWall()
        {
            // The dialog works on the object returned by GetMatter, not on the MatterModel itself.
            MatterChinaWallModel m = new MatterChinaWallModel(m_Matter.GetMatter());
            MatterChinaWallView views = new MatterChinaWallView(m);
            views.ShowDialog();
            m.Data = null; //On rompt la connection pour le garbaged collector.
            // Reloading after the dialog picks up what it changed; a Locked status closes the
            // whole container.
            if (m_Matter.Load() == Core.DataObjects.Status.Locked)
                ContainerManager.CloseContainer(true);
        }

        private void SetIcon()
        {
            Icon = new JCIcon("DossierMurailleIcon");
            Name = OBVATO.Business.UI.BUIStrings.ChinaWallTitle;
        }

        private MatterModel m_Matter { get; set; }


    }
}
