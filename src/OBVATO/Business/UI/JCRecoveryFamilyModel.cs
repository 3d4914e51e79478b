/*
 * Handles the client collection menu: payments, refunds and NSF checks, each opened as a dialog
 * over a new ClientTransaction. DoExecuteTransaction parses the command into a
 * FinanceTransactionMenuItem, picks the matching Do method and always calls the base handler
 * afterwards for non-null input. Refunds and NSF checks first need GetClientMatterIdIfNotSet to
 * return true, then build the matter from MatterIds.First() through the MatterCreator singleton.
 * Payments skip that step and use the family's own m_Matter when one is set.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Windows;
using System.Linq;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    public class JCRecoveryFamilyModel : JCBaseFamilyModel
    {
        #region Constructors
        public JCRecoveryFamilyModel(Context context, FinancialSummaryModel summary, Matter matter = null) : base(context, summary, matter)
        {
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Builds a new JCRecoveryTileControl on each read and binds it to this model.
        /// </summary>
        public FrameworkElement Control
        {
            get
            {
                FrameworkElement control = new JCRecoveryTileControl();
                control.DataContext = this;
                return control;
            }
        }
        #endregion
        #region Protected Methods
        /// <summary>
        /// Null returns before parsing and before the base call; any other value must parse as a
        /// FinanceTransactionMenuItem or Enum.Parse throws.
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
                case FinanceTransactionMenuItem.PaiementClient:
                    DoClientPaiement();
                    break;
                case FinanceTransactionMenuItem.RemboursementClient:
                    DoClientRefund();
                    break;
                case FinanceTransactionMenuItem.ChequeSansProvision:
                    DoNSFCheck();
                    break;
                case FinanceTransactionMenuItem.AnnulationCheque:
                    DoUnimplementFunctionnality();
                    break;
                // AvanceRecue and AvanceUtilise take no local action here; the trust family opens
                // dialogs for them, and here they only reach the base call.
                case FinanceTransactionMenuItem.AvanceRecue:
                    break;
                case FinanceTransactionMenuItem.AvanceUtilise:
                    break;
                default:
                    break;
            }
            base.DoExecuteTransaction(parameter);
        }
        #endregion
        #region Private Methods 

        /// <summary>
        /// Opens the payment dialog without asking for a matter; the view gets null and false for
        /// its second and third arguments.
        /// </summary>
        private void DoClientPaiement()
        {
            ClientTransaction clientTransaction = new ClientTransaction(Context);
            clientTransaction.TransType = SubLedgerTransactionType.Payment;
            // Without a family matter, MatterId is left at whatever the new ClientTransaction
            // holds.
            if (m_Matter != null)
            {
                clientTransaction.MatterId = m_Matter.Id;
            }
            clientTransaction.Tracker.Clear();

            ClientPaymentEditView view = new ClientPaymentEditView(new ClientPaymentModel(clientTransaction), null, false, Context);
            view.ShowDialog();
        }

        /// <summary>
        /// Does nothing when GetClientMatterIdIfNotSet returns false, so no dialog opens.
        /// </summary>
        private void DoClientRefund()
        {
            if (GetClientMatterIdIfNotSet())
            {
                ClientTransaction clientTransaction = new ClientTransaction(Context);
                // First() throws if MatterIds is empty, so this line relies on the guard above
                // having left at least one id.
                clientTransaction.MatterRef = Singleton<MatterCreator>.Instance.Create(MatterIds.First(), Context);
                clientTransaction.TransType = SubLedgerTransactionType.Refund;
                clientTransaction.Tracker.Clear();

                ClientRefundEditView view = new ClientRefundEditView(new ClientRefundModel(clientTransaction), null, false, Context);

                view.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the NSF check dialog only for a matter that has exactly one client intervenor.
        /// </summary>
        private void DoNSFCheck()
        {
            if (GetClientMatterIdIfNotSet())
            {
                ClientTransaction clientTransaction = new ClientTransaction(Context);
                clientTransaction.MatterRef = Singleton<MatterCreator>.Instance.Create(MatterIds.First(), Context);
                var intervenors = BTMatter.GetIntervenorFromMatterBySystemId(clientTransaction.MatterRef, IntervenorRoleSystemIds.ClientsRoleIds);
                // With zero or two client intervenors the method returns without a dialog or
                // message; with one, that intervenor's actor becomes the transaction's actor.
                if (intervenors.Count == 1)
                {
                    clientTransaction.ActorRef = intervenors.First().Actor;
                    clientTransaction.TransType = SubLedgerTransactionType.NSF;
                    clientTransaction.Tracker.Clear();
                    NSFCheckView view = new NSFCheckView(new NSFCheckModel(clientTransaction), Context);

                    view.ShowDialog();
                }
            }
        }
        #endregion
    }
   

}
