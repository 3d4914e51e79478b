/*
 * Tree menu entry that shows the certificate control for the share category model it was given.
 */
using System.Windows;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI.Methods;
using OBVATO.Utilities;


namespace OBVATO.Business.UI
{
    public class JCShareCategoryCertificateMenuItem : JCShareCategoryBaseMenuItem
    {
        public JCShareCategoryCertificateMenuItem(Context context, JCContainerManager containerManager = null)
            : base(UIStrings.ShareCategoryCertificate, context, containerManager)
        {
        }

        protected override FrameworkElement GetDefaultControl()
        {
            // The control is bound to ShareCategoryModel, which may be null if it was not set
            // before the view is built.
            FrameworkElement c = new JCShareCategoryCertificateControl();
            c.DataContext = this.ShareCategoryModel;
            return c;
        }
    }
}
