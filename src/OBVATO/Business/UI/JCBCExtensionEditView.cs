using System.Windows.Controls;
using OBVATO.Business.Model;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Core;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Layout de l'onglet de prolongation du BusinessConnect
    /// </summary>
    public class JCBCExtensionEditView : JCCoreView
    {
        /// <summary>
        /// Both arguments are optional and passed to JCCoreView unchanged, null included.
        /// </summary>
        public JCBCExtensionEditView(Context context = null, JCContainerManager containerManager = null) : base(context, containerManager)
        {
        }
    }
}
