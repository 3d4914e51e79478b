/*
 * Tree menu entry whose view is a general info control bound to its share category model.
 */
using System.Windows;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;


namespace OBVATO.Business.UI
{
    public class JCShareCategoryInfoMenuItem : JCShareCategoryBaseMenuItem
    {
        public JCShareCategoryInfoMenuItem(Context context, JCContainerManager containerManager = null)
            : base(UIStrings.ShareCategoryInfo, context, containerManager)
        {
        }

        protected override FrameworkElement GetDefaultControl()
        {
            // Bound to ShareCategoryModel as it is at the moment the view is built.
            FrameworkElement c = new JCShareCategoryInfoControl();
            c.DataContext = this.ShareCategoryModel;
            return c;
        }
    }
}
