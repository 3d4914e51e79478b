/*
 * Edits a receipt in a modal dialog and shows its report after each successful save.
 * GetDefaultControl and ShowReport both branch on the model's runtime type. A
 * SubLedgerTransactionReceiptModel gets the receipt control, and its report depends on
 * IsRefundReceipt. A ClientAssetTransactionReceiptModel gets the client asset control, and its
 * report depends on IsTakingPossession. ShowDialog syncs the receipt with its transaction before
 * the window opens.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Business.Model;
using OBVATO.Business.UI.Control;
using OBVATO.Utilities;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.UI;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class ReceiptEditView : BusinessObjectEditView
    {
        /// <summary>
        /// Created on first get with the view's Context, unless a handler was assigned beforehand.
        /// </summary>
        private ICSRHandler m_CSRHandler;

        /// <summary>
        /// Constructor
        /// </summary>
        public ReceiptEditView(ReceiptModel model, Context context = null, JCContainerManager containerManager = null)
            : base(model, context, containerManager)
        {
            ModelUniqueTag = "ReceiptEditView";
        }

        /// <summary>
        /// ShowDialog.
        /// </summary>
        public bool ShowDialog()
        {
            // Runs before the window opens, so the bound control shows values already synced from
            // the transaction.
            Receipt.SyncWithTransaction();
            Title = FinanceStrings.ReceiptModalTitle;

            JCEmptyWindow window = new JCEmptyWindow()
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["EditIcon"] as global::System.Windows.Style,
                Width = 600,
                Height = 400
            };

            ContainerManager.CanCloseParentWindow = true;

            if (ContainerManager.ShowModal(window, Title, ControlView, this))
            {
                return true;
            }

            return false;
        }

        protected override FrameworkElement GetDefaultControl()
        {

            // Any other model, including a null one, gets the client asset control.
            if (Receipt is SubLedgerTransactionReceiptModel)
            {
                FrameworkElement control = new ReceiptInfoControl();
                control.DataContext = this;
                return control;
            }
            else
            {
                FrameworkElement control = new ClientAssetReceiptInfoControl();
                control.DataContext = this;
                return control;
            }
        }

        public ReceiptModel Receipt
        {
            get
            {
                object model = Model;

                return model as ReceiptModel;
            }
        }

        /// <summary>
        /// Nom de l'organisme dont on détermine en sélectionnant une compagnie d'un compte en fidéicommis
        /// </summary>
        public string EmittingReceiptDesc
        {
            get { return FinanceStrings.ReceiptNameIssuer; }
        }

        public string ReceiptToDesc
        {
            // A refund receipt labels the other party as the person receiving. Any other receipt,
            // including a null model, labels it as the person paying.
            get { return (Receipt != null && Receipt.IsRefundReceipt) ? FinanceStrings.NamePersonReceiving : FinanceStrings.NamePersonPaying; }
        }

        public ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    m_CSRHandler = new CSRHandler(Context);
                }

                return m_CSRHandler;
            }

            set
            {
                // Compared by reference, so assigning the same handler raises no notification.
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    NotifyPropertyChanged("CSRHandler");
                }
            }
        }

        public void ShowReport()
        {
            // Stays null for any other receipt type, in which case no report is shown.
            IReportBuilder reportBld = null;
            if (Receipt is SubLedgerTransactionReceiptModel)
            {
                if (Receipt.IsRefundReceipt)
                {
                    // Subledger reports are keyed by LinkedToTransId, while client asset reports
                    // receive the model itself.
                    reportBld = new ReceiptRefundReport(Context, Receipt.LinkedToTransId);
                }
                else
                {
                    reportBld = new ReceiptPaymentReport(Context, Receipt.LinkedToTransId);
                }
            }

            else if (Receipt is ClientAssetTransactionReceiptModel)
            {
                if ((Receipt as ClientAssetTransactionReceiptModel).IsTakingPossession)
                {
                    reportBld = new ClientAssetReceiptTakeReport(Context, (ClientAssetTransactionReceiptModel)Receipt);
                }
                else
                {
                    reportBld = new ClientAssetReceiptGiveReport(Context, (ClientAssetTransactionReceiptModel)Receipt);
                }
            }

            if (reportBld != null)
            {
                JCReportingHelper.Show(reportBld, null);
            }
        }

        protected override bool ExecuteSaveCommand(object parameter)
        {
            bool success = base.ExecuteSaveCommand(parameter);

            if (success)
            {
                // Printing follows every successful save, including saves made from
                // ClientRefundEditView's receipt command.
                ShowReport();
            }

            return success;
        }
    }
}
