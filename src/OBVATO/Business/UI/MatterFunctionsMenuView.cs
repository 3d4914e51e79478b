using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The "Fonctions" section of a matter's window: one tile a function that works on the matter
    /// (change its number, its ethical wall, its external matter); each tile's command checks its
    /// own permission.
    /// </summary>
    public class MatterFunctionsMenuView : JCStandardMenuView
    {
        private readonly MatterModel m_Matter;

        public MatterFunctionsMenuView(MatterModel matter, Context context, ContainerModel containerModel)
            : base(UIStrings.CorpoFonctionsTitle, new JCIcon("EditIcon"), context, containerModel)
        {
            m_Matter = matter;
            TilesViewItems.Add(new ChangeMatterNumberMenuView(m_Matter, ContainerManager));
            TilesViewItems.Add(new JCChinaWallMenuModel(m_Matter, ContainerManager));
            TilesViewItems.Add(new JCExternalMatterMenuModel(m_Matter, ContainerManager));
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new JCTemplateTilesControl { DataContext = this };
        }
    }
}
