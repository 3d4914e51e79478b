/*
 * Tree menu entry whose view is a rights control bound to its share category model.
 */
using System.Windows;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI.Methods;
using OBVATO.Utilities;


namespace OBVATO.Business.UI
{
    public class JCShareCategoryRightsMenuItem : JCShareCategoryBaseMenuItem
    {
        public JCShareCategoryRightsMenuItem(Context context, JCContainerManager containerManager = null)
            : base(UIStrings.ShareCategoryRights, context, containerManager)
        {
        }

        protected override FrameworkElement GetDefaultControl()
        {
            // Bound to ShareCategoryModel as it is at the moment the view is built.
            FrameworkElement c = new JCShareCategoryRightsControl();
            c.DataContext = this.ShareCategoryModel;
            return c;
        }
    }
}
