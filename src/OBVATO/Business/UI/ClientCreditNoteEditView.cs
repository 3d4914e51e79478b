/*
 * Edits a client credit note, which is a subledger transaction of type Credit, in an 800 by 600
 * modal window and produces its report. When a new note is saved, ProcessCreditReport builds the
 * report, stores its data as JSON on the transaction's invoice metadata and shows it. Closing that
 * report window writes a PDF into the matter's folder unless a file is already there. Existing
 * notes get a Report toolbar button whose command rebuilds the report from the stored JSON, so it
 * is enabled only when the transaction carries invoice data.
 */
using OBVATO.Core.Properties;
using OBVATO.Reporting.Builder;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.UI;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.Utils;
using OBVATO.Core.UI.Controls;
using OBVATO.Reporting;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    public class ClientCreditNoteEditView : SubledgerTransactionEditView
    {
        /// <summary>
        /// Created lazily by SendToReportCommand, so the constructor's toolbar item and later
        /// callers share one command instance.
        /// </summary>
        private ICommand m_SendToReportCommand;

        public ClientCreditNoteEditView(ClientCreditNoteModel creditNote, OBVATO.Core.DataObjects.Matter[] matters, bool matterIsReadOnly, Context context = null, JCContainerManager containerManager = null)
            : base(creditNote, matters, matterIsReadOnly, context, containerManager)
        {
            this.ModelUniqueTag = "ClientCreditNoteEditView";

            // Only saved notes get the Report button, because a new note has no stored report data
            // yet for ExecuteSendToReportCommand to read.
            if (!this.Model.IsNew)
            {
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["PrintPreviewButton"] as Style, SendToReportCommand, UIStrings.TxtReport, null));
            }
        }

        public bool ShowDialog()
        {
            // The client and system-account checks apply only when creating, so an existing note
            // opens even if they would now fail. Each failure returns false without showing the
            // window, and this method itself shows a message only for the system-account case.
            if (Model.IsNew)
            {
                Intervenor client = BTIntervenor.GetClient(PaymentModel.MatterRef);
                if (client == null || !LedgerHelper.VerifyClientTaxGroupAndActiveERC(client.Actor))
                {
                    return false;
                }

                if (!BTSubLedgerTransaction.ValidSystemAccounts(base.Context, SubLedgerTransactionType.Credit))
                {
                    JCMsgBox.ShowError(ModelStrings.ErrNeedConfigSystemAccount);
                    return false;
                }
            }

            Title = FinanceStrings.CreditNoteTitle;
            JCEmptyWindow window = new JCEmptyWindow();
            window.JCIconPath = JCCoreResource.Instance.Dictionary["FacturationIcon"] as Style;
            window.Width = 800;
            window.Height = 600;

            ContainerManager.CanCloseParentWindow = true;

            // ATTENTION: Ne pas ajouter ici d'action en cas de ok,
            // cette methode ne sera pas appelee, ne fonctionne pas avec les Proxy_euh !!!!whynot la raison semble etre que
            // cette methode est la lors du Remoting vers le bureau  applicable aux bureaux
            // et ne fonctionne pas pour les bureaux qui sont dans un filebase....
            // Ajouter les actions dans ExecuteSaveCommand de cette classe.
            if (ContainerManager.ShowModal(window, Title, ControlView, this))
            {
                // True only when the modal container reports an accepted close; any other close
                // yields false.
                return true;
            }
            return false;
        }

        private void ReportWindow_Closed(JCReportingView view, string filename)
        {
            // Writes the PDF only if the report had no errors, the user did not already save it, a
            // path was built and no file exists at that path, so an existing file is never
            // overwritten. For example, closing the window after a manual save as PDF does
            // nothing.
            if (!view.HasErrors && !view.PdfWasSaved && !string.IsNullOrEmpty(filename) && !System.IO.File.Exists(filename))
            {
                view.DoExecuteSaveAsPdfCommand(filename);
            }
        }

        protected override bool ExecuteSaveCommand(object parameter)
        {
            // Read before the base save, so the report step runs only for a note that was new when
            // the save started and not when an existing note is edited.
            bool isCreating = Model.IsNew;
            bool success = base.ExecuteSaveCommand(parameter);

            if (success && isCreating)
            {
                ProcessCreditReport(Model as ClientCreditNoteModel);
            }
            return success;
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new ClientCreditNoteEditControl();
            control.DataContext = this;

            return control;
        }

        protected override void CreateNewData()
        {
            ClientTransaction data = new ClientTransaction(Context);
            // CreditNote still refers to the current model here, so the new record inherits its
            // matter before Model is replaced.
            data.MatterRef = CreditNote.MatterRef;
            data.TransType = SubLedgerTransactionType.Credit;
            data.TransMode = SubLedgerTransactionMode.Later;
            Model = new ClientCreditNoteModel(data);
        }

        protected void ProcessCreditReport(ClientCreditNoteModel model)
        {
            ClientCreditReport report = new ClientCreditReport(model);
            // Reloads the saved transaction by the model's id. If that yields no
            // ClientTransaction, nothing is stored, but the report is still shown below.
            ClientTransaction subledgerTransaction = Singleton<SubLedgerTransactionCreator>.Instance.Create(model.Data.Id, Context) as ClientTransaction;
            if (subledgerTransaction != null)
            {
                if (subledgerTransaction.Invoice == null)
                {
                    subledgerTransaction.Invoice = new InvoiceInfo();
                }
                var rpt = report.FetchData() as RpClientInvoice;
                // The fetched report is serialized to JSON and kept on the invoice, and
                // ExecuteSendToReportCommand later rebuilds the report from this string. The
                // metadata is synced with the transaction before it is saved.
                subledgerTransaction.Invoice.ReportData = JsonConvert.SerializeObject(rpt);
                subledgerTransaction.MetaDataCollection.GetMetaData<InvoiceInfo>().SyncWithRelatedObject(subledgerTransaction);
                subledgerTransaction.MetaDataCollection.GetMetaData<InvoiceInfo>().Save();
            }
            JCReportingView reportView = JCReportingHelper.Show(report);

            if (reportView != null)
            {
                try
                {
                    var reportWindow = reportView.ControlView.GetVisualParent<Window>();
                    if (reportWindow != null)
                    {
                        // The PDF goes to the matter's business-object folder. If that path is
                        // empty or missing on disk, no close handler is attached and no PDF is
                        // saved automatically.
                        string reportPath = new JCJaltetroPathBuilder().GetBusinessObjectPath(subledgerTransaction.MatterRef);

                        if (!String.IsNullOrEmpty(reportPath) && System.IO.Directory.Exists(reportPath))
                        {
                            var filename = System.IO.Path.Combine(reportPath, model.GetDefaultCreditFileName());
                            // For example, a default name "Credit-12" becomes "Credit-12.pdf",
                            // while "Credit-12.PDF" is kept as is because the check ignores case.
                            if (!filename.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                            {
                                filename += ".pdf";
                            }
                            // Captures reportView and filename so that ReportWindow_Closed can
                            // save the PDF when the user closes the report window.
                            reportWindow.Closed += (x, y) => ReportWindow_Closed(reportView, filename);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors while locating the window or building the path are shown as a
                    // message, and the close handler is then not attached.
                    JCMsgBox.ShowError(ex.Message);
                }
            }
        }

        protected override void AttachModel()
        {
            base.AttachModel();
        }

        public ClientCreditNoteModel CreditNote
        {
            get { return Model as ClientCreditNoteModel; }
        }

        public bool IsModeConsultationOnly
        {
            // True when the permission manager denies level-3 access to the credit transaction
            // feature in this context.
            get { return !Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.LedgerTransactionTypeARCredit, 3, Context); }
        }

        public ICommand SendToReportCommand
        {
            get
            {
                if (m_SendToReportCommand == null)
                {
                    // The command is tied to the general print feature at level 1, and
                    // CanExecuteSendToReportCommand decides whether it is enabled.
                    m_SendToReportCommand = new NamedRelayCommand(String.Empty, ExecuteSendToReportCommand, CanExecuteSendToReportCommand,FeatureIds.GeneralViewPrint, 1);
                }
                return m_SendToReportCommand;
            }
        }

        private void ExecuteSendToReportCommand(object parameter)
        {
            ClientTransaction subledgerTransaction = (PaymentModel as ClientCreditNoteModel).Data as ClientTransaction;
            if (subledgerTransaction != null && subledgerTransaction.Invoice != null)
            {
                // Rebuilds the report from the JSON stored when the note was created, so it shows
                // the data as saved then rather than recomputing it.
                ClientCreditReport report = new ClientCreditReport(Context, subledgerTransaction.Invoice.ReportData);
                report.DefaultFileName = (PaymentModel as ClientCreditNoteModel).GetDefaultCreditFileName();
                JCBusinessReportingHelper.ShowReport(report);
            }
        }


        /// <summary>
        /// Caches the CanExecute answer, which is computed on the first query and reused for the
        /// life of this view.
        /// </summary>
        private bool? m_CanExecuteSendToReport;

        private bool CanExecuteSendToReportCommand(object parameter)
        {
            if (!m_CanExecuteSendToReport.HasValue)
            {
                ClientTransaction subledgerTransaction = (PaymentModel as ClientCreditNoteModel).Data as ClientTransaction;
                // Enabled only when the transaction has invoice info, which is where the stored
                // report JSON is kept.
                m_CanExecuteSendToReport = (subledgerTransaction != null && subledgerTransaction.Invoice != null);
            }
            return m_CanExecuteSendToReport.GetValueOrDefault();
        }
    }

}
