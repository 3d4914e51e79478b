/*
 * Shows product items in a two-column grid with Edit and Add toolbar buttons, built with no
 * context or container manager. Opening and adding items are left entirely to the base collection
 * view's commands.
 */
using System.Collections.Generic;
using OBVATO.Core.UI;
using System.Collections;
using System.Windows;
using OBVATO.Core.DataObjects;
using OBVATO.Core.CRM.DataObjects;

namespace OBVATO.CRM.UI
{
    public class ProductItemCollectionModel:JCBusinessObjectCollectionView<ProductItem>
    {

        public ProductItemCollectionModel(IList collection)
            :base(collection, false, null, null, false)
        {
            this.ModelUniqueTag = "ProductItemCollectionModel";
            //Columns
            this.ColumnDefinitions.Add(new JCTextColumnDefinition("Code", "BaseCode", true, false));
            this.ColumnDefinitions.Add(new JCTextColumnDefinition("Description", "Description",true,false) {Width = 250 });
            //Toolbar
            this.RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["EditButton"] as Style, this.OpenItemCommand, ""));
            // Inserted after Edit at index 0, so Add is placed first.
            this.RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["AddButton"] as Style, this.AddItemCommand, ""));
        }
    }
}
