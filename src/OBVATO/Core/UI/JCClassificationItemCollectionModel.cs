using System.Collections.Generic;
using System.Windows;

using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.View;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// ViewModel for Classifications docked in the Content Tab
    /// </summary>
    public class JCClassificationItemCollectionModel : JCBusinessObjectCollectionView<ClassificationItem>
    {
        /// <summary>
        /// Flat grid with multiple selection, for picking several classification items in one
        /// dialog.
        /// </summary>
        public JCClassificationItemCollectionModel(ClassificationItemCollection collection, Context context = null, JCContainerManager containerManager = null)
            :base (collection, false, context, containerManager, true) //true -> Flat Grid
        {
            AllowSelectionMultiple = true; //Allow Multiple Selection by default
            ModelUniqueTag = nameof(JCClassificationItemCollectionModel);

            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtValue, "Value") { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDefinition, "Definition.Name.Value") { IsReadOnly = true, IsSortable = true }); 
        }

        public bool ShowDialog()
        {
            // Opened maximised so that long lists of classification values stay readable.
            JCEmptyWindow window = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ClassificationsIcon"] as Style, WindowState = WindowState.Maximized };

            return ContainerManager.ShowModal(window, "Sélection de Classifications", ControlView, this);
        }

        /// <summary>
        /// Override needed for the Remove Method and the SelectedItems binding
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override object GetId(object item)
        {
            // Selection and removal match items by Id, not by reference.
            return (item as ClassificationItem).Id;
        }
    }
}
