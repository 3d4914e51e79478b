/*
 * Ties edit state to a collection view: the current selection is copied into SelectedItem's
 * business data, and new data is created, added to the collection and then selected.
 */
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    public class JCEditItemsModel : JCEditItemsBaseModel
    {
        public JCEditItemsModel(JCCollectionView collectionModel, IJCBusinessObjectModel businessModel) 
            : base(collectionModel, businessModel)
        {
        }

        protected override void UpdateSelection()
        {
            // The "as" cast yields null for a selection that is not a BusinessObject, which clears
            // SelectedItem's data.
            var editObject = Selection as OBVATO.Core.DataObjects.BusinessObject;
            SelectedItem.BusinessObjectData = editObject;
        }


        protected override bool ExecuteCreateNew(object parameter)
        {
            base.ExecuteCreateNew(parameter);
            // New data must exist before it is added and selected, so the collection and Selection
            // hold that same object.
            SelectedItem.CreateNewData();
            CollectionModel.AddItem(SelectedItem.BusinessObjectData);
            Selection = SelectedItem.BusinessObjectData;
            var editData = SelectedItem;
            return true;
        }
    }
}
