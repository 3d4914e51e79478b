using OBVATO.Business.UI.ValriRio;
using OBVATO.Core.DocGenerator.DataObjects;

namespace OBVATO.Business.UI
{
    public partial class CreateFinancialTemplateDocumentMenu
    {
        /// <summary>
        /// The word-processor tile: a ValriRio model (a Word template or an email, the two kinds of
        /// documents a financial template produces) picked in the ValriRio content list becomes
        /// the created object. As with the print template tile, the chooser window then closes,
        /// whether a model was picked or not.
        /// </summary>
        private void ValriRioTileControl_DoCommand(object parameter)
        {
            ContentBase content = JDocHelper.GetDocTemplate(m_Context, new[] { ContentType.Template, ContentType.Email });
            if (content != null)
            {
                base.CreatedObject = content;
            }
            ContainerManager.CloseContainer(true);
        }
    }
}
