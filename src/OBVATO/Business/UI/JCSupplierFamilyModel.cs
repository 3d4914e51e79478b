/*
 * Handles the supplier menu: purchases, credits, disbursements and refunds, each opened as a
 * dialog over a SupplierTransaction. DoExecuteTransaction parses the command and picks a Do
 * method, the "Later" items calling the same method with false. CanExecuteTransaction turns off
 * purchase and credit entries when the family's matter has a supplier marked as occasional, and
 * otherwise defers to the base. Each Do method needs GetSupplierMatterIdIfNotSet to return true,
 * builds the matter from MatterIds.First(), gets a transaction from a BTLedgerSupplier factory and
 * clears the trackers of the transaction and its GL transaction before the view is built.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI;
using OBVATO.Business.UI.Model.Ledger;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Windows;
using System.Linq;
using System.Windows.Threading;

namespace OBVATO.Business.UI
{
    public class JCSupplierFamilyModel:JCBaseFamilyModel
    {
		#region Constructors
		public JCSupplierFamilyModel(Context context, FinancialSummaryModel summary, Matter matter = null) : base(context, summary, matter)
		{
		}
        #endregion
        #region Public Properties
        /// <summary>
        /// Each read returns a new JCSupplierTileControl with this model as its DataContext.
        /// </summary>
        public FrameworkElement Control
		{
			get
			{
				FrameworkElement control = new JCSupplierTileControl();
				control.DataContext = this;
				return control;
			}
		}
        #endregion

        #region Protected Methods
        /// <summary>
        /// Null stops before the base call; an unparsable parameter makes Enum.Parse throw.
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
                case FinanceTransactionMenuItem.FournisseurAchat:
                    DoSupplierPurchase();
                    break;
                // The Later items use the same methods as their plain forms, with the flag set to
                // false instead of the default true.
                case FinanceTransactionMenuItem.FournisseurAchatLater:
                    DoSupplierPurchase(false);
                    break;
                case FinanceTransactionMenuItem.FournisseurCredit:
                    DoSupplierCredit();
                    break;
                case FinanceTransactionMenuItem.FournisseurCreditLater:
                    DoSupplierCredit(false);
                    break;
                case FinanceTransactionMenuItem.FournisseurDebours:
                    DoSupplierPayment();
                    break;
                case FinanceTransactionMenuItem.FournisseurRemise:
                    DoSupplierRefund();
                    break;
                default:
                    break;
            }
            base.DoExecuteTransaction(parameter);
        }
        /// <summary>
        /// Null gives false without consulting the base; an unparsable parameter throws, as in
        /// DoExecuteTransaction.
        /// </summary>
        protected override bool CanExecuteTransaction(object parameter)
        {
            if (parameter == null)
            {
                return false;
            }
            FinanceTransactionMenuItem selectedItem = (FinanceTransactionMenuItem)Enum.Parse(typeof(FinanceTransactionMenuItem), parameter.ToString());
            switch (selectedItem)
            {
                case FinanceTransactionMenuItem.FournisseurCredit:
                case FinanceTransactionMenuItem.FournisseurCreditLater:
                case FinanceTransactionMenuItem.FournisseurAchatLater:
                case FinanceTransactionMenuItem.FournisseurAchat:
                    // Only a family built with a matter can be blocked here; without one, the four
                    // items fall through to the base check.
                    if (m_Matter != null)
                    {
                        Intervenor supplier = BTIntervenor.GetSupplier(m_Matter);
                        if (supplier != null)
                        {
                            SupplierBO supplierBO = BTActor.GetSupplierBO(supplier.Actor);
                            // Example: a matter whose supplier BO has IsOccasionnal true gives
                            // false for FournisseurAchat; if GetSupplier or GetSupplierBO returns
                            // null, the base decides.
                            if (supplierBO != null && supplierBO.IsOccasionnal)
                            {
                                return false;
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
            // FournisseurDebours and FournisseurRemise are never blocked here and always reach
            // this call.
            return base.CanExecuteTransaction(parameter);
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// The same flag goes to both the factory and the SupplierPurchaseModel, so the transaction
        /// and its model are built with the same setting.
        /// </summary>
        private void DoSupplierPurchase(bool purchaseAndPayment = true)
        {
            if (GetSupplierMatterIdIfNotSet())
            {
                SupplierTransaction supplierTransaction = OBVATO.Core.BusinessTools.Ledger.BTLedgerSupplier.CreatePurchaseTransaction(Singleton<MatterCreator>.Instance.Create(MatterIds.First(), Context), purchaseAndPayment);
                supplierTransaction.Tracker.Clear();
                // The linked GL transaction is cleared only when the factory attached one.
                if (supplierTransaction.GLTransactionRef != null)
                {
                    supplierTransaction.GLTransactionRef.Tracker.Clear();
                }

                SupplierPurchaseView view = new SupplierPurchaseView(new SupplierPurchaseModel(supplierTransaction, purchaseAndPayment), Context);
                view.ShowDialog();
            }
        }

        /// <summary>
        /// Same sequence as DoSupplierPurchase, with no flag and the payment factory and views.
        /// </summary>
        private void DoSupplierPayment()
        {
            if (GetSupplierMatterIdIfNotSet())
            {
                SupplierTransaction supplierTransaction = OBVATO.Core.BusinessTools.Ledger.BTLedgerSupplier.CreatePaymentTransaction(Singleton<MatterCreator>.Instance.Create(MatterIds.First(), Context));
                supplierTransaction.Tracker.Clear();
                if (supplierTransaction.GLTransactionRef != null)
                {
                    supplierTransaction.GLTransactionRef.Tracker.Clear();
                }

                SupplierPaymentEditView view = new SupplierPaymentEditView(new SupplierPaymentModel(supplierTransaction), Context);
                view.ShowDialog();
            }
        }

        /// <summary>
        /// Mirrors DoSupplierPurchase for credits: withPayment is passed to both
        /// CreateCreditTransaction and SupplierCreditModel.
        /// </summary>
        private void DoSupplierCredit(bool withPayment = true)
        {
            if (GetSupplierMatterIdIfNotSet())
            {
                SupplierTransaction supplierTransaction = OBVATO.Core.BusinessTools.Ledger.BTLedgerSupplier.CreateCreditTransaction(Singleton<MatterCreator>.Instance.Create(MatterIds.First(), Context), withPayment);
                supplierTransaction.Tracker.Clear();
                if (supplierTransaction.GLTransactionRef != null)
                {
                    supplierTransaction.GLTransactionRef.Tracker.Clear();
                }

                SupplierCreditView view = new SupplierCreditView(new SupplierCreditModel(supplierTransaction, withPayment), Context);
                view.ShowDialog();
            }
        }
        /// <summary>
        /// Same guard, factory, tracker-clearing and dialog steps as the other supplier methods,
        /// using the refund factory.
        /// </summary>
        private void DoSupplierRefund()
        {
            if (GetSupplierMatterIdIfNotSet())
            {
                SupplierTransaction supplierTransaction = OBVATO.Core.BusinessTools.Ledger.BTLedgerSupplier.CreateRefundTransaction(Singleton<MatterCreator>.Instance.Create(MatterIds.First(), Context));
                supplierTransaction.Tracker.Clear();
                if (supplierTransaction.GLTransactionRef != null)
                {
                    supplierTransaction.GLTransactionRef.Tracker.Clear();
                }

                SupplierRefundEditView view = new SupplierRefundEditView(new SupplierRefundModel(supplierTransaction), Context);
                view.ShowDialog();
            }
            
        }
        #endregion
    }
}
