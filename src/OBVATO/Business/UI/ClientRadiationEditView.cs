/*
 * Edits a client radiation transaction in a modal 800 by 600 window and reuses the subledger
 * transaction edit flow of its base class. ShowDialog refuses to open a new radiation unless the
 * system accounts for the Radiation transaction type are configured. Otherwise it shows
 * ClientRadiationEditControl, bound to this view, through the container manager. When a fresh
 * record is needed, CreateNewData builds a ClientTransaction of type Radiation on the matter of
 * the current radiation model.
 */
using System.Windows;

using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class ClientRadiationEditView : SubledgerTransactionEditView
    {
        public ClientRadiationEditView(ClientRadiationModel radiation, Matter[] matters, bool matterIsReadOnly, Context context = null, JCContainerManager containerManager = null)
            : base(radiation, matters, matterIsReadOnly, context, containerManager)
        {
            ModelUniqueTag = "ClientRadiationEditView";
        }

        public bool ShowDialog()
        {
            // Only a new radiation needs the system account check, so an existing one opens even
            // without that configuration. A failed check shows an error and returns false before
            // any window is built.
            if (Model.IsNew && !BTSubLedgerTransaction.ValidSystemAccounts(Context, SubLedgerTransactionType.Radiation))
            {
                JCMsgBox.ShowError(ModelStrings.ErrNeedConfigSystemAccount);
                return false;
            }

            Title = FinanceStrings.MCRadiationTitle;

            JCEmptyWindow window = new JCEmptyWindow();
            window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["EditIcon"] as Style;
            window.Width = 800;
            window.Height = 600;

            ContainerManager.CanCloseParentWindow = true;
            if (ContainerManager.ShowModal(window, Title, ControlView, this))
            {
                return true;
            }

            return false;
        }

        protected override bool ExecuteSaveCommand(object parameter)
        {
            return base.ExecuteSaveCommand(parameter);
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement content = new ClientRadiationEditControl();
            content.DataContext = this;
            return content;
        }

        protected override void CreateNewData()
        {
            ClientTransaction data = new ClientTransaction(Context);
            data.MatterRef = Radiation.MatterRef;
            data.TransType = SubLedgerTransactionType.Radiation;

            Model = new ClientRadiationModel(data);
        }

        protected override void AttachModel()
        {
            base.AttachModel();
        }

        public ClientRadiationModel Radiation
        {
            get { return Model as ClientRadiationModel; }
        }   

    }
}
