/*
 * Routes a chosen accounting menu entry to a dialog for that task: the general ledger accounts,
 * the general journal, reconciliations or the tax rebate wizard. DoExecuteTransaction turns the
 * command parameter into a FinanceTransactionMenuItem, calls one private Do method for it, then
 * passes the same parameter on to the base class. Each Do method builds its own collection or
 * model from the shared Context and opens it with ShowDialog.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI;
using OBVATO.Business.UI.Model.Ledger;
using OBVATO.Business.UI.Views.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class JCAccountingFamilyModel:JCBaseFamilyModel
    {
        #region Constructors
        public JCAccountingFamilyModel(Context context, FinancialSummaryModel summary, Matter matter = null) : base(context, summary, matter)
        {

        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Each read builds a new JCAccountingTileControl whose DataContext is this model, so two
        /// reads give two separate controls bound to the same instance.
        /// </summary>
        public FrameworkElement Control
        {
            get
            {
                FrameworkElement control = new JCAccountingTileControl();
                control.DataContext = this;
                return control;
            }
        }
        #endregion
        #region Protected Methods

        /// <summary>
        /// A null parameter returns at once, and then the base DoExecuteTransaction is not called
        /// either.
        /// </summary>
        protected override void DoExecuteTransaction(object parameter)
        {
            if (parameter == null)
            {
                return;
            }
            // The parameter's text must be a FinanceTransactionMenuItem name or a number, or
            // Enum.Parse throws ArgumentException; a defined member with no case here falls to
            // default.
            FinanceTransactionMenuItem selectedItem = (FinanceTransactionMenuItem)Enum.Parse(typeof(FinanceTransactionMenuItem), parameter.ToString());
            switch (selectedItem)
            {
                case FinanceTransactionMenuItem.GrandLivre:
                    DoLedger();
                    break;
                case FinanceTransactionMenuItem.JournalGeneral:
                    DoGeneralBook();
                    break;
                case FinanceTransactionMenuItem.Conciliation:
                    DoConciliation();
                    break;
                case FinanceTransactionMenuItem.RapportRemiseTaxes:
                    DoTaxRebate();
                    break;
                default:
                    break;
            }
            // Runs after the local dialog has been shown, for handled and unhandled items alike.
            base.DoExecuteTransaction(parameter);
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Loads every GL account whose category is not Trust; the trust family's account list
        /// loads the opposite set.
        /// </summary>
        private void DoLedger()
        {
            GLAccountCollection glAccounts = new GLAccountCollection(Context);
            Criterion category = new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, GLAccountCategory.Trust, Criterion.Operators.NotEqual);
            glAccounts.Load(category, 0, 0);
            // The third argument is false here and true in the trust family's account list, and
            // both pass true as the fourth.
            GLAccountCollectionView glAccountsView = new GLAccountCollectionView(glAccounts, Context, false, true);
            glAccountsView.ShowDialog();
        }

        private void DoConciliation()
        {
            GLConciliationCollection conciliations = new GLConciliationCollection(Context);
            conciliations.Load();
            GLConciliationCollectionView view = new GLConciliationCollectionView(conciliations, Context);
            view.ShowDialog();
        }

        private void DoGeneralBook()
        {
            // No criteria are passed here, while the trust journal passes a transaction-type
            // filter to its own view.
            IndexedGLTransactionCollectionView generalBook = new IndexedGLTransactionCollectionView(null, Context, null, false);
            generalBook.InitializeAsync();
            generalBook.ShowDialog();
        }

        private void DoTaxRebate()
        {
            TaxRebateWizardView view = new TaxRebateWizardView(Context, null);
            view.ShowDialog();
       
        }
        #endregion
    }
}
