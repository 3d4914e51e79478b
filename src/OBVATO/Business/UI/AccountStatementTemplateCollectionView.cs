/*
 * Shows statement-type financial templates in a grid with two columns, Name and Description, and
 * edits them in AccountStatementTemplateEditView inside a modal window. Opening an item refreshes
 * it first. Adding an item builds a new Statement template, shows it in the edit view, and puts it
 * in the list only when the dialog returns true. When any item reports a change, the whole
 * collection is detached and reattached instead of one row being updated.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class AccountStatementTemplateCollectionView : JCBusinessObjectCollectionView<FinancialTemplate>
    {
        public AccountStatementTemplateCollectionView(ObservableItemCollection<FinancialTemplate> collection, Context context)
            : base(collection, false, context)
        {
            ModelUniqueTag = "StatementTemplateCollectionView";

            // Both columns can be sorted but not edited, so changes are made in the edit dialog
            // rather than in the grid. Description is capped at a width of 250.
            this.ColumnDefinitions.Add(new JCTextColumnDefinition("Name", "Name", true) { IsReadOnly = true, IsSortable = true });
            this.ColumnDefinitions.Add(new JCTextColumnDefinition("Description", "Description", true) { IsReadOnly = true, IsSortable = true, MaxWidth = 250 });

            this.InitializeCustomFilters(typeof(FinancialTemplate));
            this.SetAddItemCommandToolbarItem();
        }

        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow();

            window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["StenographyIcon"] as Style;

            bool ret = this.ContainerManager.ShowModal(window, "Gestion des modèles d'état de compte", this.ControlView, this);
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
        /// Any item change causes a full detach and reattach of the collection rather than an
        /// update of the single row.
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

            // The item is refreshed before the edit model wraps it, so the dialog starts from the
            // item's current state.
            item.Refresh();

            new AccountStatementTemplateEditView(new AccountStatementTemplateModel(item), Context)
            {
                ContainerManager =
                {
                    CanCloseParentWindow = true
                }
            }.ShowDialog();
        }

        protected override void ExecuteAddItem(object parameter)
        {
            var AccountStatementTemplateView = new AccountStatementTemplateEditView(new AccountStatementTemplateModel(new FinancialTemplate(FinancialTemplateType.Statement, Context)), Context);

            // The new template is added only when the dialog returns true; otherwise the new
            // object is dropped.
            if (AccountStatementTemplateView.ShowDialog())
            {
                this.AddItem((AccountStatementTemplateView.Model as AccountStatementTemplateModel).GetFinancialTemplate());
            }
        }
    }
}
