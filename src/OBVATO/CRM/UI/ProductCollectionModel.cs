/*
 * Lists products in a read-only grid with Add, Edit and Excel export buttons, and edits them
 * through JCProductModel dialogs. A product created from the toolbar is returned to the base view
 * only when its dialog's Edit returns true. One preview control is built on the first non-null
 * selection and then reused by changing its model's Data, and it is cleared when nothing is
 * selected.
 */
using System.Collections.Generic;
using System.Collections;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.UI.Dialog;
using System.Windows;

namespace OBVATO.CRM.UI
{
    public class ProductCollectionModel     : JCBusinessObjectCollectionView<Product>
    {
        JCProductModel      m_PrevDataModel;

        public ProductCollectionModel(System.Collections.IList collection, Context context, JCContainerManager containerManager = null, bool showSaveCancel = false)
            :base(collection, showSaveCancel, context, containerManager, false)
        {
            this.ModelUniqueTag = "ProductCollectionModel";
            this.CanEditPivotColumn = false;
            //Columns
            this.ColumnDefinitions.Add(new JCTextColumnDefinition("Code", "BaseCode",true,false) { IsReadOnly = true });
            this.ColumnDefinitions.Add(new JCTextColumnDefinition("Description", "Description",true,false) { IsReadOnly = true });
            //Filters
            this.InitializeCustomFilters(typeof(Product));
            this.FilterWindowIsOpen = false;

            //Toolbar
            this.RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["EditButton"] as Style, this.OpenItemCommand, ""));
            // Inserted at index 0 after Edit, so Add comes first; both buttons have empty labels.
            this.RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["AddButton"] as Style, this.AddItemCommand, ""));
            this.AddExportToExcelToolbarButton();
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            if (this.SelectedItem != null && this.SelectedItem is Product)
            {
                JCProductModel pm = new JCProductModel((Product)this.SelectedItem);
                pm.Edit();
            }
        }

        protected override object CreateNewItem(object parameter)
        {
            // A cancelled dialog yields null, so the blank product is discarded.
            Product p = new Product();
            JCProductModel pm = new JCProductModel(p);
            if (pm.Edit())
                return p;
            else
                return null;
        }


        public override FrameworkElement SelectedItemPreviewControl
        {
            get
            {
                if (this.SelectedItem != null)
                {
                    if (m_PrevDataModel == null)
                    {
                        m_PrevDataModel = new JCProductModel(this.SelectedItem as Product);
                        m_PrevDataModel.ControlView = new JCProductPreviewControl() { DataContext = m_PrevDataModel };
                        // Resetting Data to null first means the next assignment replaces a null
                        // value instead of repeating the product the constructor was given.
                        m_PrevDataModel.Data = null;
                        m_PrevDataModel.Data = this.SelectedItem as Product;
                    }
                    else
                    {
                        m_PrevDataModel.Data = this.SelectedItem as Product;
                    }
                    m_SelectedItemPreviewControl = m_PrevDataModel.ControlView;
                    return m_SelectedItemPreviewControl;
                }
                else
                {
                    // The cached preview model is kept, so a later selection reuses it.
                    m_SelectedItemPreviewControl = null;
                    return null;
                }
            }
        }



    }
}
