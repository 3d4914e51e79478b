/*
 * Tree menu entry whose view is a dispositions control bound to its share category model.
 */
using System.Windows;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.UI
{
    public class JCShareCategoryDispositionsMenuItem : JCShareCategoryBaseMenuItem
    {
        public JCShareCategoryDispositionsMenuItem(Context context, JCContainerManager containerManager = null)
            : base(UIStrings.ShareCategoryDispositions, context, containerManager)
        {
        }

        protected override FrameworkElement GetDefaultControl()
        {
            // Bound to ShareCategoryModel as it is at the moment the view is built.
            FrameworkElement c = new JCShareCategoryDispositionsControl();
            c.DataContext = this.ShareCategoryModel;
            return c;
        }
    }
}
