/*
 * Presents a read-only preview of one sub-ledger transaction. It exposes display values computed
 * from that transaction and commands to open its invoice file, its matter or its client. The
 * control returned by GetDefaultControl binds to this view. The derived properties read
 * Transaction on every access, so replacing the transaction re-raises notifications for all of
 * them. Each command is created on first access, and each checks the part of the transaction it
 * needs before it can run.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.ValriRio;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class SubLedgerTransactionPreviewView : JCCoreView
    {
        private SubLedgerTransaction m_Transaction;

        public SubLedgerTransactionPreviewView(SubLedgerTransaction transaction, Context context = null, JCContainerManager containerManager = null) : base(context, containerManager)
        {
            m_Transaction = transaction;
        }

        public SubLedgerTransaction Transaction
        {
            get { return m_Transaction; }
            set
            {
                // Notifications fire only when a different transaction is assigned. The derived
                // properties are announced too because they hold no value of their own.
                if (m_Transaction != value)
                {
                    m_Transaction = value;

                    NotifyPropertyChanged(nameof(Transaction));
                    NotifyPropertyChanged(nameof(TransactionAmountValue));
                    NotifyPropertyChanged(nameof(PreviewTitle));
                    NotifyPropertyChanged(nameof(MatterNumAndDesc));
                }
            }
        }

        public decimal TransactionAmountValue
        {
            // Computed by BTSubLedgerTransaction on every read.
            get => BTSubLedgerTransaction.GetTransactionAmountValue(Transaction);
        }

        public string PreviewTitle
        {
            // For example, a transaction numbered 42 is titled "Transaction 42".
            get => $"Transaction {Transaction.Number}";
        }

        public string MatterNumAndDesc
        {
            get
            {
                // Empty when no matter is attached; otherwise the number and description joined by
                // a dash, e.g. "1001 - Estate".
                return Transaction.MatterRef == null ? string.Empty : Transaction.MatterRef.Number + " - " + Transaction.MatterRef.Description;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new SubLedgerTransactionPreviewControl();
            // The preview control binds straight to this view, so its properties and commands are
            // the binding sources.
            control.DataContext = this;
            return control;
        }

        #region Show document command
        private ICommand m_ShowDocumentCommand;
        public ICommand ShowDocumentCommand
        {
            get
            {
                if (m_ShowDocumentCommand == null)
                {
                    m_ShowDocumentCommand = new RelayCommand(x => ExecuteShowDocumentCommand(), x => CanExecuteShowDocumentCommand());
                }
                return m_ShowDocumentCommand;
            }
        }

        private void ExecuteShowDocumentCommand()
        {
            try
            {
                // Opens the file through the shell's association for it. Any failure, such as a
                // missing file, is shown in a message box instead of being thrown.
                Process.Start(Transaction.Invoice.FilePath);
            }
            catch (Exception ex)
            {
                JCMsgBox.ShowError(ex.Message);
            }
        }

        private bool CanExecuteShowDocumentCommand()
        {
            // Enabled only when an invoice with a non-empty file path exists. That keeps the
            // execute step from reading a null invoice.
            if (Transaction.Invoice != null && !string.IsNullOrEmpty(Transaction.Invoice.FilePath))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Open matter

        private ICommand m_OpenMatterCommand;
        public ICommand OpenMatterCommand
        {
            get
            {
                if (m_OpenMatterCommand == null)
                {
                    m_OpenMatterCommand = new RelayCommand(x => ExecuteOpenMatterCommand(), x => CanExecuteOpenMatterCommand());
                }
                return m_OpenMatterCommand;
            }
        }

        private void ExecuteOpenMatterCommand()
        {
            // Editing is handed to MatterHelper using the transaction's matter id.
            MatterHelper.EditMatter(Transaction.MatterId, Context);
        }

        private bool CanExecuteOpenMatterCommand()
        {
            return Transaction.MatterRef != null;
        }

        #endregion
        #region Open client

        private ICommand m_OpenClientCommand;
        public ICommand OpenClientCommand
        {
            get
            {
                if (m_OpenClientCommand == null)
                {
                    m_OpenClientCommand = new RelayCommand(x => ExecuteOpenClientCommand(), x => CanExecuteOpenClientCommand());
                }
                return m_OpenClientCommand;
            }
        }

        private void ExecuteOpenClientCommand()
        {
            // When no client object comes back for the actor, the command does nothing.
            var client = BTActor.GetClientBO(Transaction.ActorRef, false);
            if (client == null)
            {
                return;
            }

            // The client edit dialog is modal and is built from both the client object and the
            // actor.
            var clientView = new ClientEditView(new ClientModel(client, Transaction.ActorRef), Context);
            clientView.ShowDialog();
        }

        private bool CanExecuteOpenClientCommand()
        {
            return Transaction.ActorRef != null;
        }

        #endregion
    }
}
