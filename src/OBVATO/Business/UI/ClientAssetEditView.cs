using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The editor of a client asset (an object the firm holds for a client in a matter): its
	/// description and type, and its deposit and return transactions (ClientAssetTransactionCollectionView,
	/// which asks this view to save the asset before it numbers a new receipt).
	/// </summary>
	public class ClientAssetEditView : BusinessObjectEditView
	{
		private ClientAssetTransactionCollectionView m_Transactions;

		public ClientAssetEditView(ClientAssetModel model, Context context = null, JCContainerManager containerManager = null)
			: base(model, context, containerManager)
		{
			ModelUniqueTag = "ClientAssetEditView";
		}

		public ClientAssetModel ClientAsset
		{
			get { return Model as ClientAssetModel; }
		}

		/// <summary>
		/// The asset's transactions, built on first access.
		/// </summary>
		public ClientAssetTransactionCollectionView Transactions
		{
			get
			{
				if (m_Transactions == null && ClientAsset != null)
					m_Transactions = new ClientAssetTransactionCollectionView(this, ClientAsset.Transactions, Context);
				return m_Transactions;
			}
		}

		/// <summary>
		/// Modal; true when the asset was saved and the window closed.
		/// </summary>
		public bool ShowDialog()
		{
			JCEmptyWindow window = new JCEmptyWindow()
			{
				JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["EditIcon"] as Style,
				Width = 700,
				Height = 500
			};
			ContainerManager.CanCloseParentWindow = true;
			return ContainerManager.ShowModal(window, BUIStrings.ClientAssetsTitle, ControlView, this);
		}

		/// <summary>
		/// Saves the asset with its transactions, so that the receipt number a transaction has just
		/// been given is stored with it. False (the message shown) when the asset is not valid or
		/// not saved.
		/// </summary>
		public bool SaveForNewReceipt()
		{
			if (!ClientAsset.IsValid())
			{
				ShowSaveErrorMsg(Status.InvalidObject);
				return false;
			}
			Status status = ClientAsset.Save();
			if (status != Status.Ok)
			{
				ShowSaveErrorMsg(status);
				return false;
			}
			NotifyPropertyChanged("IsDirty");
			return true;
		}

		protected override FrameworkElement GetDefaultControl()
		{
			return new ClientAssetEditControl() { DataContext = this };
		}
	}
}
