/*
 * Tree menu entry whose view is a notes data grid wrapped in a business object container.
 */
using System.Windows;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI.Methods;
using OBVATO.Utilities;


namespace OBVATO.Business.UI
{
    public class JCShareCategoryNotesMenuItem : JCShareCategoryBaseMenuItem
    {
        public JCShareCategoryNotesMenuItem(Context context, JCContainerManager containerManager = null)
            : base(UIStrings.NotesTitle, context, containerManager)
        {
        }

        protected override FrameworkElement GetDefaultControl()
        {
            // ShareCategoryModel and its NotesModel must both be non-null here, or building the
            // view throws. The grid binds to NotesModel and lists its Collection.
            var list = new JCBusinessObjectDatagrid() { DataContext = this.ShareCategoryModel.NotesModel, ItemsSource = this.ShareCategoryModel.NotesModel.Collection };

            // The outer container uses the whole share category model as its DataContext, while
            // the inner grid keeps NotesModel.
            return new JCBusinessObjectContainer() { DataContext = this.ShareCategoryModel, Content = list };
        }
    }
}
