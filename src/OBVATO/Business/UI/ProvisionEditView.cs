using OBVATO.Core.Properties;
using OBVATO.Reporting.Builder;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.UI;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Windows;
using Newtonsoft.Json;
using OBVATO.Core.DocGenerator;

namespace OBVATO.Business.UI
{
    public class ProvisionEditView : SubledgerTransactionEditView
    {
        public ProvisionEditView(ProvisionModel provision, OBVATO.Core.DataObjects.Matter[] matters, bool matterIsReadOnly, Context context = null, JCContainerManager containerManager = null)
            : base(provision, matters, matterIsReadOnly, context, containerManager)
        {
            this.ModelUniqueTag = "ProvisionEditView";
        }

        /// <summary>
        /// For a new provision, refuses to open unless the system accounts for provisions are
        /// configured, and returns false after showing the error.
        /// </summary>
        public bool ShowDialog()
        {
            if (Model.IsNew)
            {
                if (!BTSubLedgerTransaction.ValidSystemAccounts(base.Context, SubLedgerTransactionType.Provision))
                {
                    JCMsgBox.ShowError(ModelStrings.ErrNeedConfigSystemAccount);
                    return false;
                }
            }
            Title = FinanceStrings.MCProvisionTitle;
            JCEmptyWindow window = new JCEmptyWindow();
            window.JCIconPath = JCCoreResource.Instance.Dictionary["EditIcon"] as Style;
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
                return true;
            }
            return false;
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new ProvisionEditControl();
            control.DataContext = this;

            return control;
        }

        /// <summary>
        /// Unlike a credit note, no TransMode is set here, so the transaction keeps whatever
        /// default ClientTransaction gives it.
        /// </summary>
        protected override void CreateNewData()
        {
            ClientTransaction data = new ClientTransaction(Context);
            data.MatterRef = Provision.MatterRef;
            data.TransType = SubLedgerTransactionType.Provision;
            Model = new ProvisionModel(data);
        }

        protected override void AttachModel()
        {
            base.AttachModel();
        }

        public ProvisionModel Provision
        {
            get
            {
                return Model as ProvisionModel;
            }
        }

    }
}
