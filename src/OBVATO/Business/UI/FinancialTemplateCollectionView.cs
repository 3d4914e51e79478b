/*
 * Lists financial templates in a grid and opens each one in the edit dialog that matches its type.
 * Adding a template always follows one path: create a FinancialTemplate of the wanted type, wrap
 * it in the matching model and edit view, clear its tracker, show the dialog, and add the template
 * to the list only when the dialog returns true. Editing works differently: the dialog gets a
 * separate instance loaded by Id through FinancialTemplateCreator, and the list item is then
 * either refreshed or removed. Every add, edit and delete command is gated by a
 * PermissionManager.HasAccess check.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using OBVATO.Core.UI;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Business.Model;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Collection de modèles financiers
    /// </summary>
    public class FinancialTemplateCollectionView : JCBusinessObjectCollectionView<FinancialTemplate>
    {
        /// <summary>
        /// Backing store for AddCommands. The constructor fills it with one NamedRelayCommand per
        /// template kind, and the add drop-down button binds to it as its command list.
        /// </summary>
        private ObservableCollection<NamedRelayCommand> m_AddCommands;

        /// <summary>
        /// Construit la collection de modèles financiers
        /// </summary>
        /// <param name="collection">La liste de modèles</param>
        /// <param name="context">Le contexte</param>
        /// <param name="containerManager">Le gestionnaire de conteneur transmis</param>
        public FinancialTemplateCollectionView(ObservableCollection<FinancialTemplate> collection, Context context, JCContainerManager containerManager = null, bool showTransactionTemplateCols = false)
            : base(collection, false, context, containerManager, false)
        {
            // This must be set before the columns are created, because each column's UniqueTag is
            // built from it. For example, the Name column gets
            // "FinancialTemplateCollectionView.Name".
            ModelUniqueTag = "FinancialTemplateCollectionView";

            this.ColumnDefinitions.Add(new JCTextColumnDefinition(FinanceStrings.FinancialTemplateNameColumn, "Name", true, false) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Name" });
            this.ColumnDefinitions.Add(new JCTextColumnDefinition(FinanceStrings.FinancialTemplateDescColumn, "Description", true, false) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Description" });
            // The Type column is the only one that passes its value through a JCEnumConverter.
            // Like the two columns above, it is read-only and sortable.
            this.ColumnDefinitions.Add(new JCTextColumnDefinition(FinanceStrings.FinancialTemplateTypeColumn, "Type", true, true) { IsReadOnly = true, IsSortable = true, Converter = new JCEnumConverter(), UniqueTag = ModelUniqueTag + ".Type" });

            // The two date columns are added only on request. With the default value false, the
            // grid shows just Name, Description and Type.
            if (showTransactionTemplateCols)
            {
                this.ColumnDefinitions.Add(new JCDateColumnDefinition(UI.BUIStrings.SupplierPurchaseNextTransactionDate, "NextTransactionDate", Context) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".NextTransactionDate" });
                this.ColumnDefinitions.Add(new JCDateColumnDefinition(UI.BUIStrings.SupplierPurchaseLastTransactionDate, "LastTransactionDate", Context) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".LastTransactionDate" });
            }

            InitializeCustomFilters(typeof(FinancialTemplate));

            // The collection must exist before the commands below are added and before
            // GetAddCommandButton binds to it. Assigning through the property raises the change
            // notification.
            AddCommands = new ObservableCollection<NamedRelayCommand>();

            // Each entry pairs an execute delegate with a can-execute delegate. The invoice entry
            // reuses the overridden ExecuteAddItem and CanExecuteAddItem, so it follows the same
            // path as the collection's own add command.
            AddCommands.Add(new NamedRelayCommand(FinanceStrings.FinancialTemplateAddInvoice, x => this.ExecuteAddItem(null), x => CanExecuteAddItem(null)));
            AddCommands.Add(new NamedRelayCommand(FinanceStrings.FinancialTemplateAddAccountStatement, x => this.AddAccountStatementTemplate(), x => CanAddAccountStatementTemplate()));
            AddCommands.Add(new NamedRelayCommand(FinanceStrings.FinancialTemplateAddSupplier, x => this.AddSupplierPurchaseTemplate(), x => CanAddSupplierPurchaseTemplate()));
            AddCommands.Add(new NamedRelayCommand(FinanceStrings.FinancialTemplateAddGLTransaction, x => this.AddGLTransactionTemplate(), x => CanAddGLTransactionTemplate()));
            AddCommands.Add(new NamedRelayCommand(FinanceStrings.FinancialTemplateAddCheckPrint, x => this.AddCheckPrintTemplate(), x => CanAddCheckPrintTemplate()));

            // Both buttons are inserted at index 0, so the second insert pushes this edit button
            // to index 1. The add drop-down ends up first and the edit button second, ahead of any
            // items already in the toolbar.
            this.RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["EditButton"] as System.Windows.Style, this.OpenItemCommand, OBVATO.Core.UI.UIStrings.EditItemCommand));
            this.RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(GetAddCommandButton(), null));
        }

        /// <summary>
        /// Liste de commandes du bouton Ajouter
        /// </summary>
        public ObservableCollection<NamedRelayCommand> AddCommands
        {
            get
            {
                return m_AddCommands;
            }
            set
            {
                // Notification is raised only when the reference changes. Re-assigning the same
                // collection does nothing.
                if (m_AddCommands != value)
                {
                    m_AddCommands = value;
                    NotifyPropertyChanged("AddCommands");
                }
            }
        }

        /// <summary>
        /// Affiche la collection
        /// </summary>
        /// <returns>true si l'utilisateur a engagé les modifications, false sinon</returns>
        public bool ShowDialog()
        {
            // The window is shown modally, and the return value is whatever
            // ContainerManager.ShowModal reports for this view.
            JCEmptyWindow win = new JCEmptyWindow();

            win.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["StenographyIcon"] as Style;

            return ContainerManager.ShowModal(win, "Gestion des modèles de finances", this.ControlView, this);
        }

        /// <summary>
        /// Fonction qui retourne l'identifiant d'un élément de la collection
        /// </summary>
        /// <param name="item">L'élément dont on veut l'identifiant</param>
        /// <returns>l'id de l'élément</returns>
        protected override object GetId(object item)
        {
            // Precondition: the item is a FinancialTemplate. With any other type, the as-cast
            // yields null and reading Id throws.
            return (item as FinancialTemplate).Id;
        }

        /// <summary>
        /// Retourne le contrôle d'aperçu
        /// </summary>
        public override FrameworkElement SelectedItemPreviewControl
        {
            get
            {
                // This view provides no preview control for the selected item.
                return null;
            }
        }

        /// <summary>
        /// Fonction qui ouvre un élément de la collection
        /// </summary>
        protected override void ExecuteOpenItem(object parameter)
        {
            // When nothing is selected, opening does nothing.
            if (this.SelectedItem != null)
            {
                // In selection mode, opening an item closes the container with true instead of
                // editing it, so the caller receives the selection.
                if (CloseOnSelect)
                {
                    ContainerManager.CloseContainer(true);
                }
                else
                {
                    FinancialTemplate template = this.SelectedItem as FinancialTemplate;

                    // Dispatches on the template's type to the matching edit method. A type not
                    // listed here falls to default, and no dialog opens.
                    switch (template.Type)
                    {
                        case FinancialTemplateType.Invoice:
                            EditInvoiceTemplate(template);
                            break;

                        case FinancialTemplateType.Statement:
                            EditStatementTemplate(template);
                            break;

                        case FinancialTemplateType.SupplierPurchase:
                            EditSupplierPurchaseTemplate(template);
                            break;

                        case FinancialTemplateType.AccountingTransaction:
                            EditAccountingTransactionTemplate(template);
                            break;

                        case FinancialTemplateType.CheckPrint:
                            EditCheckPrintTemplate(template);
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Fonction qui ajoute un élément à la collection
        /// </summary>
        protected override void ExecuteAddItem(object parameter)
        {
            // New templates from the base add command are always of type Invoice.
            FinancialTemplate newTemplate = new FinancialTemplate(FinancialTemplateType.Invoice, this.Context);

            InvoiceTemplateEditView dlg = new InvoiceTemplateEditView(new InvoiceTemplateModel(newTemplate), this.Context);

            // The tracker is cleared only after the model and view have been constructed. Anything
            // recorded during construction is dropped, so the dialog starts with an empty tracker.
            newTemplate.Tracker.Clear();

            // The template joins the list only when the dialog reports a commit. A cancelled
            // template is simply discarded.
            if (dlg.ShowDialog())
            {
                this.AddItem(newTemplate);
            }
        }

        /// <summary>
        /// Fonction qui retourne si la commande Ajouter est activable
        /// </summary>
        protected override bool CanExecuteAddItem(object parameter)
        {
            // Adding an invoice template is checked against code -1322. Adding GL, supplier and
            // check print templates uses -1340, and adding statement templates uses -1323, all at
            // level 3.
            return Singleton<PermissionManager>.Instance.HasAccess(-1322, 3, Context);
        }

        /// <summary>
        /// Fonction qui retourne si la commande Supprimer est activable
        /// </summary>
        protected override bool CanExecuteDeleteItem(object parameter)
        {
            // Delete needs both the base condition and code -1340 at level 4.
            // CheckPrintTemplateEditView applies the same check to its own delete command.
            return base.CanExecuteDeleteItem(parameter) && Singleton<PermissionManager>.Instance.HasAccess(-1340, 4, Context);
        }

        /// <summary>
        /// Fonction qui édite un modèle de transaction à fournisseur
        /// </summary>
        /// <param name="template">Le modèle de transaction</param>
        private void EditSupplierPurchaseTemplate(FinancialTemplate template)
        {
            // The dialog edits a fresh instance loaded by Id, not the list item. After a commit,
            // the list item is re-read with Refresh. A Normal status refreshes its row, and any
            // other status removes it from the list.
            SupplierPurchaseTemplateEditView dlg = new SupplierPurchaseTemplateEditView(new SupplierPurchaseTemplateModel(Singleton<FinancialTemplateCreator>.Instance.Create(template.Id, this.Context)), this.Context);

            if (dlg.ShowDialog())
            {
                if (template.Refresh() == Status.Normal)
                {
                    RefreshItem(template);
                }
                else
                {
                    RemoveItem(template);
                }
            }
        }
        /// <summary>
        /// Fonction qui édite un modèle de transaction comptable
        /// </summary>
        /// <param name="template">Le modèle de transaction</param>
        private void EditAccountingTransactionTemplate(FinancialTemplate template)
        {
            GLTransactionTemplateEditView dlg = new GLTransactionTemplateEditView(new GLTransactionTemplateModel(Singleton<FinancialTemplateCreator>.Instance.Create(template.Id, this.Context)), this.Context);

            if (dlg.ShowDialog())
            {
                if (template.Refresh() == Status.Normal)
                {
                    RefreshItem(template);
                }
                else
                {
                    RemoveItem(template);
                }
            }
        }

        /// <summary>
        /// Fonction qui édite un modèle de transaction de facture
        /// </summary>
        /// <param name="template">Le modèle de transaction</param>
        private void EditInvoiceTemplate(FinancialTemplate template)
        {
            // Unlike the other edit methods, the invoice path also clears the tracker of the
            // loaded instance once the view has been built.
            FinancialTemplate tmpl = Singleton<FinancialTemplateCreator>.Instance.Create(template.Id, this.Context);
            InvoiceTemplateEditView dlg = new InvoiceTemplateEditView(new InvoiceTemplateModel(tmpl), this.Context);
            tmpl.Tracker.Clear();

            // The post-commit Refresh and RefreshItem/RemoveItem sequence is the same as in the
            // other type-specific edit methods.
            if (dlg.ShowDialog())
            {
                if (template.Refresh() == Status.Normal)
                {
                    RefreshItem(template);
                }
                else
                {
                    RemoveItem(template);
                }
            }
        }
        /// <summary>
        /// Fonction qui édite un modèle de transaction de type relevé
        /// </summary>
        /// <param name="template">Le modèle de transaction</param>
        private void EditStatementTemplate(FinancialTemplate template)
        {
            // Statement templates follow the same load-by-Id, edit, then refresh-or-remove
            // sequence.
            AccountStatementTemplateEditView dlg = new AccountStatementTemplateEditView(new AccountStatementTemplateModel(Singleton<FinancialTemplateCreator>.Instance.Create(template.Id, this.Context)), this.Context);

            if (dlg.ShowDialog())
            {
                if (template.Refresh() == Status.Normal)
                {
                    RefreshItem(template);
                }
                else
                {
                    RemoveItem(template);
                }
            }
        }

        /// <summary>
        /// Fonction qui édite un modèle de transaction de chèque
        /// </summary>
        /// <param name="template">Le modèle de transaction</param>
        private void EditCheckPrintTemplate(FinancialTemplate template)
        {
            // Check print templates open a CheckPrintTemplateEditView on an instance loaded by Id.
            // That view detaches its model once its dialog closes.
            CheckPrintTemplateEditView dlg = new CheckPrintTemplateEditView(new CheckPrintTemplateModel(Singleton<FinancialTemplateCreator>.Instance.Create(template.Id, this.Context)), this.Context);

            if (dlg.ShowDialog())
            {
                if (template.Refresh() == Status.Normal)
                {
                    RefreshItem(template);
                }
                else
                {
                    RemoveItem(template);
                }
            }
        }
        /// <summary>
        /// Builds the add split button. Its main command and its drop-down list are bound by
        /// property name to AddItemCommand and AddCommands. Those bindings resolve against this
        /// view because DataContext is set to it, so renaming either property breaks the binding
        /// without a compile error.
        /// </summary>
        private FrameworkElement GetAddCommandButton()
        {
            JCDropDownButton button = new JCDropDownButton();

            button.SetBinding(JCDropDownButton.CommandProperty, new Binding("AddItemCommand"));
            button.SetBinding(JCDropDownButton.CommandListProperty, new Binding("AddCommands"));
            button.SetValue(FrameworkElement.ToolTipProperty, OBVATO.Core.UI.UIStrings.AddNewItemCommand);
            button.SetValue(JCDropDownButton.ButtonStyleProperty, Singleton<JCCoreResource>.Instance.Dictionary["AddButton"] as Style);
            button.SetValue(JCDropDownButton.DropButtonStyleProperty, Singleton<JCCoreResource>.Instance.Dictionary["DropDownButton"] as Style);
            button.SetValue(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0));
            button.DataContext = this;
            return button;
        }

        /* TRANSACTIONS COMPTABLES */

        private bool CanAddGLTransactionTemplate()
        {
            // Level 3 on code -1340 allows adding GL transaction templates.
            return Singleton<PermissionManager>.Instance.HasAccess(-1340, 3, Context);
        }

        private void AddGLTransactionTemplate()
        {
            // The type is set at construction, and ExecuteOpenItem later relies on it to choose
            // the edit dialog.
            FinancialTemplate newTemplate = new FinancialTemplate(FinancialTemplateType.AccountingTransaction, this.Context);

            GLTransactionTemplateEditView dlg = new GLTransactionTemplateEditView(new GLTransactionTemplateModel(newTemplate), this.Context);

            // As in the other add methods, the tracker is cleared after the view is built and
            // before the dialog is shown.
            newTemplate.Tracker.Clear();

            if (dlg.ShowDialog())
            {
                this.AddItem(newTemplate);
            }
        }

        /* TRANSACTIONS PAYEE PAR AU FOURNISSEUR */
        #region FOURNISSEUR

        private bool CanAddSupplierPurchaseTemplate()
        {
            // Supplier purchase templates use the same permission check as GL and check print
            // templates.
            return Singleton<PermissionManager>.Instance.HasAccess(-1340, 3, Context);
        }

        private void AddSupplierPurchaseTemplate()
        {
            FinancialTemplate newTemplate = new FinancialTemplate(FinancialTemplateType.SupplierPurchase, this.Context);

            SupplierPurchaseTemplateEditView dlg = new SupplierPurchaseTemplateEditView(new SupplierPurchaseTemplateModel(newTemplate), this.Context);

            newTemplate.Tracker.Clear();

            if (dlg.ShowDialog())
            {
                this.AddItem(newTemplate);
            }
        }

        #endregion

        /* TRANSACTIONS RELEVÉ DES COMPTES */
        #region RELEVÉ

        private bool CanAddAccountStatementTemplate()
        {
            // Statement templates have their own code, -1323, at level 3.
            return Singleton<PermissionManager>.Instance.HasAccess(-1323, 3, Context);
        }

        private void AddAccountStatementTemplate()
        {
            FinancialTemplate newTemplate = new FinancialTemplate(FinancialTemplateType.Statement, this.Context);

            AccountStatementTemplateEditView dlg = new AccountStatementTemplateEditView(new AccountStatementTemplateModel(newTemplate), this.Context);

            newTemplate.Tracker.Clear();

            if (dlg.ShowDialog())
            {
                this.AddItem(newTemplate);
            }
        }

        #endregion

        /* TRANSACTIONS ... à partir d'une transaction */
        #region TRANSACTION

        private void AddTemplateFromTransaction()
        {
            // Restricts the transaction picker to GL transactions whose TransType equals 2.
            Core.Filter.Criteria crit = new Core.Filter.Criteria();

            crit.Add(new Core.Filter.Criterion(IndexedDataEntity.GLTransaction, IndexedGLTransactionAttributes.TransType, 2), Core.Filter.Criteria.LogicalOperartors.And);
            IndexedGLTransactionCollectionView view = new IndexedGLTransactionCollectionView(crit, this.Context, null);
            // With CloseOnSelect set, opening a transaction in the picker closes it with true.
            // That is what lets ShowDialog below return the selection.
            view.CloseOnSelect = true;
            view.ContainerManager.CanCloseParentWindow = true;
            // Loading starts asynchronously before the modal dialog opens.
            view.InitializeAsync();

            if (view.ShowDialog())
            {
                // Only reached when the picker returned true, so the selected transaction is read
                // from it.
                GLTransaction transaction = view.GetSelectedTransaction();

                CreateAccountingTransactionTemplateFromTransaction(transaction);
            }
        }

        /// <summary>
        /// Pre-fills a new GL transaction template from an existing transaction, then lets the user
        /// finish it in the edit dialog. The template is added to the list only on commit.
        /// </summary>
        private void CreateAccountingTransactionTemplateFromTransaction(GLTransaction transaction)
        {
            FinancialTemplate newTemplate = new FinancialTemplate(FinancialTemplateType.AccountingTransaction, this.Context);
            GLTransactionTemplateModel tmpl = new GLTransactionTemplateModel(newTemplate);
            tmpl.TransactionDescription = transaction.Description;
            // When the transaction has no date, the starting date falls back to the current time.
            tmpl.StartingDate = transaction.TransDate ?? DateTime.Now;

            foreach (GLPosting posting in transaction.Postings)
            {
                // Each posting of the transaction becomes one template posting. Only the account
                // Id, credit and debit are copied. For example, a transaction with three postings
                // yields a template with three posting lines.
                tmpl.Postings.Add(new PostingTemplateCollectionItemModel(new Core.MetaData.GLPostingMetaData() { GLAccountId = posting.AccountId ,Credit = posting.Credit, Debit = posting.Debit}, this.Context));
            }


            GLTransactionTemplateEditView dlg = new GLTransactionTemplateEditView(tmpl, this.Context);
            // The tracker is cleared after the description, date and postings have been filled in.
            // The pre-filled values are therefore part of the starting state rather than recorded
            // as edits.
            newTemplate.Tracker.Clear();

            if (dlg.ShowDialog())
            {
                this.AddItem(newTemplate);
            }
        }

        /// <summary>
        /// Same pre-fill as the GL variant above, but it produces a SupplierPurchase template and
        /// opens a SupplierPurchaseTemplateEditView.
        /// </summary>
        private void CreateSupplierPurchaseTemplateFromTransaction(GLTransaction transaction)
        {
            FinancialTemplate newTemplate = new FinancialTemplate(FinancialTemplateType.SupplierPurchase, this.Context);
            SupplierPurchaseTemplateModel tmpl = new SupplierPurchaseTemplateModel(newTemplate);
            tmpl.TransactionDescription = transaction.Description;
            // Falls back to the current time when the transaction date is null.
            tmpl.StartingDate = transaction.TransDate ?? DateTime.Now;

            foreach (GLPosting posting in transaction.Postings)
            {
                tmpl.Postings.Add(new PostingTemplateCollectionItemModel(new Core.MetaData.GLPostingMetaData() { GLAccountId = posting.AccountId, Credit = posting.Credit, Debit = posting.Debit }, this.Context));
            }


            SupplierPurchaseTemplateEditView dlg = new SupplierPurchaseTemplateEditView(tmpl, this.Context);
            // The tracker is cleared after pre-filling, exactly as in the GL variant.
            newTemplate.Tracker.Clear();

            if (dlg.ShowDialog())
            {
                this.AddItem(newTemplate);
            }
        }

        private bool CanAddTemplateFromTransaction()
        {
            // Creating a template from a transaction has no permission check and always returns
            // true.
            return true;
        }
        #endregion

        private bool CanAddCheckPrintTemplate()
        {
            // Adding a check print template requires code -1340 at level 3.
            return Singleton<PermissionManager>.Instance.HasAccess(-1340, 3, Context);
        }

        private void AddCheckPrintTemplate()
        {
            // The CheckPrint type routes this template to EditCheckPrintTemplate whenever it is
            // opened later.
            FinancialTemplate newTemplate = new FinancialTemplate(FinancialTemplateType.CheckPrint, this.Context);

            CheckPrintTemplateEditView dlg = new CheckPrintTemplateEditView(new CheckPrintTemplateModel(newTemplate), this.Context);

            newTemplate.Tracker.Clear();

            // Added to the list only when the check print dialog returns true.
            if (dlg.ShowDialog())
            {
                this.AddItem(newTemplate);
            }
        }
    }
}
