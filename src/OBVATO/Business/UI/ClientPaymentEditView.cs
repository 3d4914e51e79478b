using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// A client's payment (receipt) on a matter: its amount and mode, and the invoices it is
	/// applied to. A new payment needs the client's tax group and the ledger's system accounts.
	/// </summary>
	public class ClientPaymentEditView : SubledgerTransactionEditView
	{
		public ClientPaymentEditView(ClientPaymentModel payment, Matter[] matters, bool matterIsReadOnly, Context context = null, JCContainerManager containerManager = null)
			: base(payment, matters, matterIsReadOnly, context, containerManager)
		{
			ModelUniqueTag = "ClientPaymentEditView";
		}

		public ClientPaymentModel Payment
		{
			get { return Model as ClientPaymentModel; }
		}

		/// <summary>
		/// Shows the payment in a modal window; true when it was saved.
		/// </summary>
		public bool ShowDialog()
		{
			if (Model.IsNew)
			{
				Intervenor client = BTIntervenor.GetClient(Payment.MatterRef);
				if (client == null || !LedgerHelper.VerifyClientTaxGroupAndActiveERC(client.Actor))
					return false;

				if (!BTSubLedgerTransaction.ValidSystemAccounts(Context, SubLedgerTransactionType.Payment))
				{
					JCMsgBox.ShowError(ModelStrings.ErrNeedConfigSystemAccount);
					return false;
				}
			}

			Title = FinanceStrings.ReceiptModalTitle;
			JCEmptyWindow window = new JCEmptyWindow();
			window.JCIconPath = JCCoreResource.Instance.Dictionary["FacturationIcon"] as Style;
			window.Width = 800;
			window.Height = 600;
			ContainerManager.CanCloseParentWindow = true;
			return ContainerManager.ShowModal(window, Title, ControlView, this);
		}

		protected override FrameworkElement GetDefaultControl()
		{
			FrameworkElement control = new ClientPaymentEditControl();
			control.DataContext = this;
			return control;
		}

		/// <summary>
		/// After "save and create", a new payment on the same matter.
		/// </summary>
		protected override void CreateNewData()
		{
			ClientTransaction data = new ClientTransaction(Context);
			data.MatterRef = Payment.MatterRef;
			data.TransType = SubLedgerTransactionType.Payment;
			data.TransMode = SubLedgerTransactionMode.Check;
			Model = new ClientPaymentModel(data);
		}
	}
}
