using System.Collections.Generic;
using System.Windows;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Business.Model;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// JCEditView permettant de saisir une facture pour intérêt
    /// </summary>
    public class InterestInvoiceEditView : SubledgerTransactionEditView
    {
        /// <summary>
        /// Construit le JCEditView
        /// </summary>
        /// <param name="invoice">facture pour intérêt</param>
        /// <param name="context">contexte juridique</param>
        /// <param name="containerManager">ContainerManager pour la touche TAB</param>
        public InterestInvoiceEditView(OBVATO.Business.Model.InterestInvoiceModel invoice, bool matterIsReadOnly, Context context = null, JCContainerManager containerManager = null)
            : base(invoice, null, matterIsReadOnly, context, containerManager)
        {
            // Tag identifying this view for its stored UI state.
            ModelUniqueTag = "InterestInvoiceEditView";
        }

        /// <summary>
        /// Affiche le JCEditView
        /// </summary>
        /// <returns>true s'il y a modification, false sinon</returns>
        public bool ShowDialog()
        {
            //facture pour intérêt, vérifier le paramètre
            if (this.Model.IsNew && !OBVATO.Core.BusinessTools.Ledger.BTSubLedgerTransaction.ValidSystemAccounts(Context, SubLedgerTransactionType.Interest))
            {
                JCMsgBox.ShowError(OBVATO.Business.Model.ModelStrings.ErrNeedConfigSystemAccount);
                // Returns false as if cancelled, without opening the window.
                return false;
            }

            JCEmptyWindow win = new JCEmptyWindow();

            win.JCIconPath = Singleton<OBVATO.Core.UI.JCCoreResource>.Instance.Dictionary["ListIcon"] as Style;

            // Fixed 800 by 600 size for the entry window.
            win.Width = 800;
            win.Height = 600;

            return ContainerManager.ShowModal(win, FinanceStrings.InterestsInvoiceModalTitle, this.ControlView, this);
        }

        
        /// <summary>
        /// Fonction pour retourner la vue par défaut
        /// </summary>
        /// <returns>La vue par défaut</returns>
        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement retVal = new InterestInvoiceEditControl();

            retVal.DataContext = this;
            return retVal;
        }

        /// <summary>
        /// Fonction pour créer le nouveau modèle
        /// </summary>
        protected override void CreateNewData()
        {
            ClientTransaction transac = new ClientTransaction(Context);
            // The new transaction keeps the matter of the current model, so entering several
            // invoices in a row stays on the same matter; InvoiceModel must not be null here.
            transac.MatterRef = InvoiceModel.MatterRef;
            transac.TransType = SubLedgerTransactionType.Interest;

            // Assigning Model replaces the current data with the new interest invoice transaction.
            Model = new InterestInvoiceModel(transac);
        }
        

        /// <summary>
        /// Le modèle de la facture incluant les items
        /// </summary>
        public InterestInvoiceModel InvoiceModel
        {
            get
            {
                // Null when Model is not an InterestInvoiceModel.
                return this.Model as InterestInvoiceModel;
            }
        }

        /// <summary>
        /// Fonction qui attache le modèle
        /// </summary>
        protected override void AttachModel()
        {
            base.AttachModel();
        }
        
        
    }

    
}
