/*
 * Shows invoice-type financial templates in a grid with read-only, sortable Name and Description
 * columns, and edits them in InvoiceTemplateEditView inside a modal window. Opening an item
 * refreshes the FinancialTemplate and wraps it in an InvoiceTemplateModel for the dialog. Adding
 * an item creates a FinancialTemplate of type Invoice with the current Context and shows it the
 * same way. Only when that dialog returns true is the template returned by the model's
 * GetFinancialTemplate added to the list. A change reported by any item causes a full detach and
 * reattach of the collection.
 */
using OBVATO.Core.DataObjects;
using System.Collections.Generic;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Core;
using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core.UI.Behaviors.JCObjectDependancySelection;
using OBVATO.Core.UI.Behaviors.SecureAccessControl;
using OBVATO.Core.DataObjects.Enums;
using OBVATO.Core.ObjectInheritances;
using OBVATO.Core.UI.Behaviors.FinancialInvoice;
using OBVATO.Core.UI.ParameterImport;
using OBVATO.Core.UI.Behaviors.GLInfo;
using OBVATO.Core.UI.Behaviors;
using OBVATO.ImportExport;
using System.Windows.Controls;

namespace OBVATO.Business.UI
{
    public class InvoiceTemplateCollectionView : JCBusinessObjectCollectionView<FinancialTemplate>
    {
        public InvoiceTemplateCollectionView(ObservableItemCollection<FinancialTemplate> collection, Context context)
            : base(collection, false, context)
        {
            ModelUniqueTag = "InvoiceTemplateCollectionView";

            this.ColumnDefinitions.Add(new JCTextColumnDefinition("Name", "Name", true) { IsReadOnly = true, IsSortable = true });
            // Description is capped at a width of 250 so long text does not widen the grid;
            // neither column can be edited in place.
            this.ColumnDefinitions.Add(new JCTextColumnDefinition("Description", "Description", true) { IsReadOnly = true, IsSortable = true, MaxWidth = 250 });

            this.InitializeCustomFilters(typeof(FinancialTemplate));
            this.SetAddItemCommandToolbarItem();
        }

        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow();

            window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["StenographyIcon"] as Style;

            bool ret = this.ContainerManager.ShowModal(window, "Gestion des modèles de factures", this.ControlView, this);
            return ret;
        }

        protected override object GetId(object item)
        {
            // Rows are identified by the template's Id.
            return ((FinancialTemplate)item).Id;
        }

        public override FrameworkElement SelectedItemPreviewControl
        {
            get { return null; }
        }

        /// <summary>
        /// Any item change rebuilds the whole list by detaching and reattaching the collection,
        /// instead of updating the one row.
        /// </summary>
        protected override void OnCollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            //Refresh the entire list
            this.DetachCollection();
            this.AttachCollection();
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            if (parameter == null)
                return;

            var item = parameter as FinancialTemplate;

            // The item is refreshed before editing so the dialog starts from its current state.
            item.Refresh();

            new InvoiceTemplateEditView(new InvoiceTemplateModel(item), Context)
            {
                ContainerManager =
                {
                    CanCloseParentWindow = true
                }
            }.ShowDialog();
        }

        protected override void ExecuteAddItem(object parameter)
        {
            var InvoiceTemplateBuilderView = new InvoiceTemplateEditView(new InvoiceTemplateModel(new FinancialTemplate(FinancialTemplateType.Invoice, Context)), Context);

            // Adding depends on the dialog result; a false result leaves the new template out of
            // the list.
            if (InvoiceTemplateBuilderView.ShowDialog())
            {
                // The template is taken back from the dialog's model, not from the object created
                // above, so the list receives whatever GetFinancialTemplate returns.
                this.AddItem((InvoiceTemplateBuilderView.Model as InvoiceTemplateModel).GetFinancialTemplate());
            }
        }
    }
}
