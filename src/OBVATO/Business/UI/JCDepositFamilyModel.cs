/*
 * Opens a deposit entry dialog when the deposit menu entry is chosen, and passes every non-null
 * command on to the base class. The new GLTransaction is given its type and today's date and its
 * tracker is cleared before it is wrapped in a GLDepositModel for the view.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using System;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class JCDepositFamilyModel : JCBaseFamilyModel
    {
        #region Constructors
        public JCDepositFamilyModel(Context context, FinancialSummaryModel summary, Matter matter = null) : base(context, summary, matter)
        {
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Returns a fresh JCDepositTileControl on every read, bound to this model through
        /// DataContext.
        /// </summary>
        public FrameworkElement Control
        {
            get
            {
                FrameworkElement control = new JCDepositTileControl();
                control.DataContext = this;
                return control;
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Only BordereauDepot opens a dialog; any other parsed member goes straight to the base
        /// call, and null stops before it.
        /// </summary>
        protected override void DoExecuteTransaction(object parameter)
        {
            if (parameter == null)
            {
                return;
            }
            FinanceTransactionMenuItem selectedItem = (FinanceTransactionMenuItem)Enum.Parse(typeof(FinanceTransactionMenuItem), parameter.ToString());
            switch (selectedItem)
            {
                case FinanceTransactionMenuItem.BordereauDepot:
                    DoDeposit();
                    break;
                default:
                    break;
            }
            base.DoExecuteTransaction(parameter);
        }

        #endregion
        #region Private Methods 

        /// <summary>
        /// The transaction is dated DateTime.Today, the local date at the moment the menu entry
        /// runs.
        /// </summary>
        private void DoDeposit()
        {
            GLTransaction transaction = new GLTransaction(Context);
            transaction.TransType = GLTransactionType.GL_Deposit;
            transaction.TransDate = DateTime.Today;
            // Clear is called after TransType and TransDate are set and before the model and view
            // are built.
            transaction.Tracker.Clear();

            GLDepositView view = new GLDepositView(new GLDepositModel(transaction), Context);
            view.ShowDialog();
        }


        #endregion
    }
}
