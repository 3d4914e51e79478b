/*
 * Supplies the documents entry of a matter's menu, with its title and icon taken from shared
 * resources. When shown, it returns the view of an externally assigned document collection if the
 * context has read access to the matter documents feature, and otherwise a control stating the
 * missing read rights.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System.Windows;
using OBVATO.Core.JaltetroDocument;
using OBVATO.Core.JaltetroCommon;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    // Documents liés à un dossier
    public class JCDocumentMatterMenuModel : JCMatterMenuModel
    {        
        public JCDocumentMatterMenuModel(Matter matter, OBVATO.Core.DataObjects.Context context, ContainerModel container)
            : base(BUIStrings.DocumentsMenuTitle, new JCIcon("DocumentsIcon"), matter, context, container, 0)
        {            
        }

        /// <summary>
        /// Must be assigned before GetDefaultControl runs with read access, because that method
        /// reads ControlView from it directly.
        /// </summary>
        public JaltetroDocumentCollectionView DocumentCollectionModel
        {
            get;
            set;
        }

        protected override FrameworkElement GetDefaultControl()
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.MatterDocumentsTab,
                BTFeaturePermission.Actions.Read, this.Context))
                return DocumentCollectionModel.ControlView;

            return new JCInvalidReadRightsControl();
        }
    }

}
