/*
 * Shows a list of classification definitions in a modal 500 by 500 window with one read-only,
 * sortable column. It sets CloseOnSelect, lets the container close its parent window and empties
 * both toolbars. ShowDialog returns the result of the container's modal display, and each row is
 * identified by its definition Id.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System.Collections.Generic;

namespace OBVATO.Core.UI
{
    public class JCAvailableDefinitionCollectionModel : JCCollectionView
    {
        public JCAvailableDefinitionCollectionModel(List<ClassificationDef> collection, Context context)
            : base(collection, context)
        {
            ModelUniqueTag = "JCAvailableDefinitionCollectionModel";
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ClassificationDefinitions, "Name.Value", true) { Width = 0, IsReadOnly=true, IsSortable=true});

            CloseOnSelect = true;
            ContainerManager.CanCloseParentWindow = true;
            FilterWindowIsOpen = false;
            RightToolbarItems.Clear();
            LeftToolbarItems.Clear();
        }

        public bool ShowDialog()
        {
            return ContainerManager.ShowModal(new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ClassificationsIcon"] as System.Windows.Style, Width = 500, Height=500 }, UIStrings.AvailableDefinitions, ControlView, this);
        }

        protected override object GetId(object item)
        {
            // The cast has no type check, so any item that is not a ClassificationDef throws an
            // InvalidCastException.
            return ((ClassificationDef)item).Id;
        }
    }
}
