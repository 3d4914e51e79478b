/*
 * Tree menu entry whose view is a dividend control bound to its share category model.
 */
using System.Windows;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.UI
{
    public class JCShareCategoryDividendsMenuItem : JCShareCategoryBaseMenuItem
    {
        public JCShareCategoryDividendsMenuItem(Context context, JCContainerManager containerManager = null)
            : base(UIStrings.ShareCategoryDividendMenu, context, containerManager)
        {
        }

        protected override FrameworkElement GetDefaultControl()
        {
            // Bound to ShareCategoryModel as it is at the moment the view is built.
            FrameworkElement c = new JCShareCategoryDividendControl();
            c.DataContext = this.ShareCategoryModel;
            return c;
        }
    }
}
