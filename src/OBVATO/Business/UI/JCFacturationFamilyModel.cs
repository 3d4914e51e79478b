/*
 * Routes billing menu commands from a finance tile to modal dialogs for invoices, credit notes,
 * interest invoices, write-offs, provisions, account statements, provisional invoices, WIP
 * cancellation and invoice accounting. DoExecuteTransaction parses the command parameter into a
 * FinanceTransactionMenuItem, runs the matching private handler, then passes the same parameter to
 * the base class. Every handler first calls GetClientMatterIdIfNotSet, or
 * GetMultipleMatterIdsIfNotSet for statements, and does nothing when it returns false.
 * Transaction-based handlers build a ClientTransaction for the first id in MatterIds, clear its
 * tracker and show an edit view, while wizard handlers pass the whole MatterIds array.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI.Views.Ledger;
using OBVATO.Classes;
using OBVATO.Core.BusinessConnect;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Linq;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class JCFacturationFamilyModel : JCBaseFamilyModel
    {
        #region Properties

        /// <summary>
        /// Each read builds a new JCFacturationTileControl bound to this model, so two reads give
        /// two separate controls.
        /// </summary>
        public FrameworkElement Control
        {
            get
            {
                FrameworkElement control = new JCFacturationTileControl();
                control.DataContext = this;
                return control;
            }
        }

        #endregion Properties

        public JCFacturationFamilyModel(Context context, FinancialSummaryModel summary, Matter matter = null) : base(context, summary, matter)
        { }

        protected override void DoExecuteTransaction(object parameter)
        {
            // A null parameter returns here, so the base implementation is not called either.
            if (parameter == null)
            {
                return;
            }

            // A string that names no enum member makes Enum.Parse throw before the base call,
            // while a parsed value with no case below goes straight to the base call.
            switch ((FinanceTransactionMenuItem)Enum.Parse(typeof(FinanceTransactionMenuItem), parameter.ToString()))
            {
                case FinanceTransactionMenuItem.Facture:
                    {
                        DoFacture();
                        break;
                    }
                case FinanceTransactionMenuItem.NoteCredit:
                    {
                        DoCreditNote();
                        break;
                    }
                case FinanceTransactionMenuItem.Interets:
                    {
                        DoInterestInvoice();
                        break;
                    }
                case FinanceTransactionMenuItem.RadiationMauvaiseCreances:
                    {
                        DoRadiation();
                        break;
                    }
                case FinanceTransactionMenuItem.ProvisionMauvaiseCreances:
                    {
                        DoProvision();
                        break;
                    }
                case FinanceTransactionMenuItem.EtatsComptes:
                    {
                        DoAccountStatement();
                        break;
                    }
                case FinanceTransactionMenuItem.FacturationProvisoire:
                    {
                        DoFactureProvisoire();
                        break;
                    }
                case FinanceTransactionMenuItem.CancelWIP:
                    {
                        DoCancelWIP();
                        break;
                    }
                case FinanceTransactionMenuItem.ClientInvoiceAccounting:
                    {
                        DoClientInvoiceAccounting();
                        break;
                    }
            }

            // Runs after any handled case as well as for unmatched values.
            base.DoExecuteTransaction(parameter);
        }

        private void DoFacture()
        {
             // Recorded before GetClientMatterIdIfNotSet runs: true only when the model was built
             // without a matter, and it makes the wizard reopen after each close.
             var firstOpening = false;
            if (m_Matter == null) { firstOpening = true; }
            if (GetClientMatterIdIfNotSet())
            {
                if (MatterIds.Length == 1)
                {
                    var matter = MatterCreator.Instance.Create(MatterIds.First(), Context);
                    // For a single matter whose parent has MatterTypeSystemId 20, the user is
                    // warned and m_MatterIds is replaced with the parent id before the wizard
                    // opens; with several ids no parent check is made.
                    if (matter.Parent != null && matter.Parent.MatterTypeSystemId == 20)
                    {
                        JCMsgBox.ShowWarning(ModelStrings.CantDoInvoiceInGeneralInvoiceChildrenMatter, "");
                        m_MatterIds = new int[] { matter.ParentId };
    }
                }
                OpenWizardForDoFacture(firstOpening);
            }
        }

        /// <summary>
        /// The close callback refreshes the summary amounts, and when restartOnDone is true it
        /// opens a fresh wizard with the current MatterIds, so each close starts the next invoice.
        /// </summary>
        private void OpenWizardForDoFacture(bool restartOnDone)
        {
            var wizard = new ClientInvoiceWizardView(Context, MatterIds, null, false, restartOnDone);
            wizard.ShowDialog(new EventHandler((sender, e) =>
            {
                Summary.UpdateAmount();
                if (restartOnDone)
                {
                    OpenWizardForDoFacture(true);
                }
            }));

        }


        private void DoCancelWIP()
        {
            if (GetClientMatterIdIfNotSet())
            {
                // Same wizard as invoicing but with true as the fourth argument and no restart;
                // amounts are refreshed right after the ShowDialog call instead of in a callback.
                var wizard = new ClientInvoiceWizardView(Context, MatterIds, null, true);
                wizard.ShowDialog(null);
                Summary.UpdateAmount();
            }
        }

        private void DoCreditNote()
        {
            if (GetClientMatterIdIfNotSet())
            {
                var transaction = new ClientTransaction(Context)
                {
                    MatterRef = MatterCreator.Instance.Create(MatterIds.First(), Context),
                    TransType = SubLedgerTransactionType.Credit,
                    TransMode = SubLedgerTransactionMode.Later
                };
                // Cleared after the initializer has set matter, type and mode, so whatever the
                // tracker recorded from those assignments is dropped before the view receives the
                // transaction.
                transaction.Tracker.Clear();

                var view = new ClientCreditNoteEditView(new ClientCreditNoteModel(transaction), null, false, Context);
                view.ShowDialog();
            }
        }

        private void DoInterestInvoice()
        {
            if (GetClientMatterIdIfNotSet())
            {
                var transaction = new ClientTransaction(Context);
                transaction.MatterRef = MatterCreator.Instance.Create(MatterIds.First(), Context);
                // Only client-role intervenors of the matter count; the view opens only when
                // exactly one is found, and with zero or several nothing is shown and no message
                // is given.
                var actors = BTMatter.GetIntervenorFromMatterBySystemId(transaction.MatterRef, IntervenorRoleSystemIds.ClientsRoleIds);
                if (actors.Count == 1)
                {
                    transaction.ActorRef = actors.First().Actor;
                    transaction.TransMode = SubLedgerTransactionMode.Later;
                    transaction.TransType = SubLedgerTransactionType.Interest;
                    transaction.Tracker.Clear();
                    // The nested initializer sets CanCloseParentWindow on the view's existing
                    // ContainerManager rather than replacing it.
                    var view = new InterestInvoiceEditView(new InterestInvoiceModel(transaction), false, Context)
                    {
                        ContainerManager = { CanCloseParentWindow = true }
                    };
                    
                    view.ShowDialog();
                }
            }
        }

        private void DoRadiation()
        {
            if (GetClientMatterIdIfNotSet())
            {
                // Unlike credit notes and invoice accounting, no TransMode is set here, so the
                // transaction keeps its default mode.
                var transaction = new ClientTransaction(Context)
                {
                    MatterRef = MatterCreator.Instance.Create(MatterIds.First(), Context),
                    TransType = SubLedgerTransactionType.Radiation
                };
                transaction.Tracker.Clear();

                var view = new ClientRadiationEditView(new ClientRadiationModel(transaction), null, false, Context);
                view.ShowDialog();
            }
        }

        private void DoProvision()
        {
            if (GetClientMatterIdIfNotSet())
            {
                // Built the same way as a write-off, with only the transaction type and the view
                // differing.
                var transaction = new ClientTransaction(Context)
                {
                    MatterRef = MatterCreator.Instance.Create(MatterIds.First(), Context),
                    TransType = SubLedgerTransactionType.Provision
                };
                transaction.Tracker.Clear();
                var view = new ProvisionEditView(new ProvisionModel(transaction), null, false, Context);
                view.ShowDialog();
            }
        }

        private void DoAccountStatement()
        {
            // Account statements can cover several matters, so the multi-select prompt is used and
            // every id in MatterIds goes to the wizard.
            if (GetMultipleMatterIdsIfNotSet())
            {
                var view = new AccountStatementWizardView(Context, MatterIds);
                view.ShowDialog();
            }
        }

        private void DoFactureProvisoire()
        {
            if (GetClientMatterIdIfNotSet())
            {
                // No transaction is built here; the provisional invoice wizard receives all
                // MatterIds directly.
                var view = new ClientProvisionalInvoiceWizardView(Context, MatterIds);
                view.ShowDialog();
            }
        }

        private void DoClientInvoiceAccounting()
        {
            if (GetClientMatterIdIfNotSet())
            {
                // Uses the Later mode like credit notes, and the tracker is cleared after the
                // initializer for the same reason.
                var transaction = new ClientTransaction(Context)
                {
                    MatterRef = MatterCreator.Instance.Create(MatterIds.First(), Context),
                    TransType = SubLedgerTransactionType.InvoiceAccounting,
                    TransMode = SubLedgerTransactionMode.Later
                };
                transaction.Tracker.Clear();
                var view = new ClientInvoiceAccountingView(new ClientInvoiceAccountingModel(transaction), false, Context);
                view.ShowDialog();
            }
        }
    }
}
