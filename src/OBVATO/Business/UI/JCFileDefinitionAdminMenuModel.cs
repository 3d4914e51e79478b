/*
 * Shows the file definition admin dialog from a tile. The command loads the definitions with no
 * criteria and opens the dialog only when the load returns Status.Ok, so nothing is shown
 * otherwise.
 */
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.UI
{
    public class JCFileDefinitionAdminMenuModel : JCTileItemMenuModel
    {
        public JCFileDefinitionAdminMenuModel(Context context, JCContainerManager containerManager = null)
            : base(BUIStrings.FileDefinitionTile, context, containerManager)
        {
            Icon = new JCIcon("PublishDocumentIcon");
            DoCommand = new RelayCommand(x =>
            {
                FileDefinitionCollection definitions = new FileDefinitionCollection(Context);
                if (definitions.Load() == Status.Ok)
                {
                    FileDefinitionCollectionView definitionView = new FileDefinitionCollectionView(definitions, Context);
                    definitionView.ShowDialog();
                }
            });
        }
    }
}
