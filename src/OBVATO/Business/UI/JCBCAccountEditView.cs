/*
 * A view class built on JCCoreView that adds no members of its own.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class JCBCAccountEditView : JCCoreView
    {
        /// <summary>
        /// Both arguments default to null and go unchanged to the base constructor.
        /// </summary>
        public JCBCAccountEditView(Context context = null, JCContainerManager containerManager = null) : base(context, containerManager)
        {

        }
    }
}
