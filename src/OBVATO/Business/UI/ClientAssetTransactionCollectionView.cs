/*
 * Lists the transactions of a client asset. New items are created through the collection model,
 * and read-only transactions cannot be removed. The receipt command gives a transaction without a
 * receipt number a new one, after the user agrees. The number is saved inside a storage
 * transaction, either through the owning edit view or by saving the transaction alone. Then the
 * receipt opens, for editing or as a report, and the transaction is reloaded.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System.Windows.Input;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.UI
{
	public class ClientAssetTransactionCollectionView : BusinessObjectCollectionView
	{
		public ClientAssetTransactionCollectionView(ClientAssetTransactionCollectionModel transactions, Context context = null, JCContainerManager containerManager = null)
			: base(transactions, context, containerManager)
		{
		}

		/// <summary>
		/// Keeping the edit view makes receipt generation save through SaveForNewReceipt instead of
		/// saving only the transaction.
		/// </summary>
		public ClientAssetTransactionCollectionView(ClientAssetEditView clientAssetEditView, ClientAssetTransactionCollectionModel transactions, Context context = null, JCContainerManager containerManager = null)
            : base(transactions, context, containerManager)
		{
            m_ClientAssetEditView = clientAssetEditView;
		}

		protected override object GetId(object item)
		{
			return (item as ClientAssetTransactionModel).Id;
		}

		protected override object CreateNewItem(object parameter)
		{
			// New rows come from the collection model, not from the base view.
			return Transactions.CreateNewItem(Context);
		}

		/// <summary>
		/// Null when Collection is not a ClientAssetTransactionCollectionModel.
		/// </summary>
		protected ClientAssetTransactionCollectionModel Transactions
		{
			get { return Collection as ClientAssetTransactionCollectionModel; }
		}

		protected override bool CanExecuteRemoveItem(object parameter)
		{
			var item = parameter as ClientAssetTransactionModel;
			// Removal needs three things: the parameter must be a transaction model, the base must
			// allow it, and the transaction must not be IsReadOnly.
			return item != null && base.CanExecuteRemoveItem(parameter) && !item.IsReadOnly;
		}

        private ICommand m_OpenReceiptCommand;
        public ICommand OpenReceiptCommand
        {
            get
            {
                if (m_OpenReceiptCommand == null)
                {
                    // Created once. Whether it can run depends only on a permission check with
                    // fixed arguments, not on the parameter.
                    m_OpenReceiptCommand = new RelayCommand(x =>
                        {
                            OpenReceipt(x);
                        },
                        x =>
                        {
                            return Singleton<PermissionManager>.Instance.HasAccess(-1331, 2, Context);
                        });
                }
                return m_OpenReceiptCommand;
            }
        }

        /// <summary>
        /// Null when the first constructor was used. OpenReceipt then saves the transaction by
        /// itself.
        /// </summary>
        private ClientAssetEditView m_ClientAssetEditView;

        private void OpenReceipt(object parameter)
        {
            var transaction = parameter as ClientAssetTransactionModel;
            if (transaction != null)
            {
                // Without a receipt number, the user is asked whether to generate one. Answering
                // No clears IsGenerateREceiptChecked and leaves the number empty.
                if (string.IsNullOrEmpty(transaction.ReceiptNumber))
                {
                    if ( JCMsgBox.ShowYesNo(BUIStrings.AssetsGenerateReceiptYesNo) == System.Windows.MessageBoxResult.Yes)
                    {
                        // Creating the number and saving run inside one storage transaction. A
                        // false result from SaveForNewReceipt maps to SaveError. On any non-OK
                        // result, ReceiptNumber is set back to null, so no unsaved number stays on
                        // the model.
                        if( Context.Storage.Transaction( () => {
                            transaction.CreateReceiptNumber();
                            if( m_ClientAssetEditView != null ) {
                                if( !m_ClientAssetEditView.SaveForNewReceipt()) return Status.SaveError;
                                return Status.OK;
                            }
                            return transaction.Save();
                            }, true) != Status.OK ) transaction.ReceiptNumber = null;
                    }
                    else transaction.IsGenerateREceiptChecked = false;
                }

                // Checked again after the generation attempt. This covers both existing receipts
                // and newly generated ones, and skips the receipt when the user declined or the
                // save failed.
                if (!string.IsNullOrEmpty(transaction.ReceiptNumber))
                {
                    var receipt = transaction.GetReceipt();
                    var view = new ReceiptEditView(receipt, Context);
                    // An editable receipt opens in the edit dialog; any other receipt is only
                    // shown as a report.
                    if (receipt.CanEdit) view.ShowDialog();
                    else view.ShowReport();
                    // The transaction is reloaded after the receipt view closes so its fields
                    // match what is stored.
                    transaction.Load();
                }

            }
        }
	}
}
