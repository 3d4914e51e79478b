using OBVATO.Business.Model;
using OBVATO.Business.UI.Control;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Vue de la fiche d'un dépôt en fidéicommis.
    /// </summary>
    public class TrustDepositEditView : BusinessObjectEditView
    {
        private ICSRHandler m_CSRHandler;
        private ICommand m_ReceiptCommand;

        /// <summary>
        /// Instanciation de la fiche dépôt.
        /// </summary>
        public TrustDepositEditView(TrustDepositModel deposit, Context context = null, JCContainerManager containerManager = null) : base(deposit, context, containerManager)
        {
        }

        /// <summary>
        /// Ouvre la fenêtre modale pour ajouter/modifier le dépôt.
        /// </summary>
        public bool ShowDialog()
        {
            var window = new JCEmptyWindow { Width = 600, Height = 600 };
            ContainerManager.CanCloseParentWindow = true;
            return ContainerManager.ShowModal(window, FinanceStrings.TrustDepositModalTitle, ControlView, this);
        }

        protected override bool ExecuteSaveCommand(object parameter)
        {
            // If the user declines the warning, nothing is validated or saved, and the command
            // returns false.
            if (!ConfirmSaveWarning())
            {
                return false;
            }
            // The deposit's own warning is shown only for a valid model. It informs the user but
            // never blocks the save.
            if (Model.IsValid())
            {
                string warningMsg = Deposit.GetWarningMsg();
                if (!string.IsNullOrEmpty(warningMsg))
                {
                    JCMsgBox.ShowWarning(warningMsg, "");
                }
            }
            bool result = base.ExecuteSaveCommand(parameter);
            // The automatic receipt runs only after the base save succeeds.
            if (result && Deposit.Receipt.ProduceReceiptOnSave)
            {
                ExecuteReceiptCommand(null);
            }
            return result;
        }

        /// <summary>
        /// Retourne false, car l'utilisateur peut modifier le dépôt après l'avoir ouvert.
        /// </summary>
        /// <remarks>
        /// Pour ne pas avoir d'erreur de binding après l'ouverture de fiche, cette propriété est requise par TrustDepositEditControl.
        /// </remarks>
        public bool IsModeConsultationOnly => false;

        /// <summary>
        /// Retourne un objet qui fournit les informations à ajouter dans la feuille-réponse.
        /// </summary>
        /// <remarks>Une prop à été ajouté à cette classe pour permettre au binding du bloc-réponse de s'initialiser lorsque la fenêtre modale 
        /// s'ouvre malgré que la propriété soit jamais utilisée dans le code d'affichage du bloc-réponse.
        /// </remarks>
        public ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    // Built lazily from the current matter and reused until it is replaced or the
                    // model is detached.
                    m_CSRHandler = new ValriRio.CSRHandler(Context, Deposit.MatterRef);
                }
                return m_CSRHandler;
            }
            set
            {
                // Notify only on an actual change to avoid redundant binding updates.
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    NotifyPropertyChanged("CSRHandler");
                }
            }
        }

        protected override void AttachModel()
        {
            base.AttachModel();
        }

        protected override void DetachModel()
        {
            base.DetachModel();
            // Clearing the cached handler makes the next read build a new one from the matter of
            // the newly attached deposit.
            m_CSRHandler = null;
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new TrustDepositEditControl();
            // The control binds to this view's properties and commands.
            control.DataContext = this;
            return control;
        }

        protected TrustDepositModel Deposit => Model as TrustDepositModel;

        /// <summary>
        /// Commande d'exécution de l'impression d'un reçu.
        /// </summary>
        public ICommand ReceiptCommand
        {
            get
            {
                if (m_ReceiptCommand == null)
                {
                    m_ReceiptCommand = new NamedRelayCommand("Imprimer le reçu", ExecuteReceiptCommand, CanExecuteReceiptCommand);
                }
                return m_ReceiptCommand;
            }
        }

        /// <summary>
        /// Exécute l'impression des reçus.
        /// </summary>
        private void ExecuteReceiptCommand(object parameter)
        {
            var receipt = Deposit.Receipt;
            ReceiptEditView view = new ReceiptEditView(receipt, Context, null);
            // An editable receipt opens in its dialog. Otherwise only the report is shown.
            if (receipt.CanEdit)
            {
                view.ShowDialog();
            }
            else
            {
                view.ShowReport();
            }
            // The deposit is reloaded after either receipt path, so the form shows the stored
            // state.
            Model.Load();
        }

        /// <summary>
        /// Retourne si la commande d'impression de reçu peut être exécutée.
        /// </summary>
        private bool CanExecuteReceiptCommand(object parameter)
        {
            // The receipt can print only for a saved deposit that has no unsaved changes.
            return !Model.IsNew && !Model.IsDirty;
        }
    }
}
