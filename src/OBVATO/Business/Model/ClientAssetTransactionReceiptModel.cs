/*
 * Receipt model for a client asset transaction, set up with the expression name used for its
 * receipt numbers. SyncWithTransaction copies the date, issuer, recipient, kind and receipt number
 * from the transaction into the receipt metadata, preferring linked actors' display names over
 * free-text names. A receipt can be produced at once only for a saved transaction; for a new one
 * it can only be produced on save.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;

using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.Model
{
	public class ClientAssetTransactionReceiptModel : ReceiptModel
	{
		private ReceiptInfo m_ReceiptInfo;
		private ClientAssetTransaction m_ClientAssetTransaction;
		private Context m_Context;

		public ClientAssetTransactionReceiptModel(ClientAssetTransaction trans, MetaData metadata, Context context)
			: base(metadata, context)
		{
			ReceiptNumberExpression = "ClientAssetReceipt";
			m_ClientAssetTransaction = trans;
			m_ReceiptInfo = metadata.MetaDataObject as ReceiptInfo;
			m_Context = context;
		}

		public override void SyncWithTransaction()
		{
			if (ClientAssetTransaction != null)
			{
				// Requires a date on the transaction, since Value on a null date throws.
				ReceiptInfo.Date = ClientAssetTransaction.Date.Value;
				if (ClientAssetTransaction.FromActor != null)
				{
					ReceiptInfo.EmittedBy = ClientAssetTransaction.FromActor.DisplayName;
				}
				else
				{
					ReceiptInfo.EmittedBy = ClientAssetTransaction.FromName;
				}

				// A missing source actor id is stored as 0.
				ReceiptInfo.EmittedById = ClientAssetTransaction.FromActorId.GetValueOrDefault();

				if (ClientAssetTransaction.ToActor != null)
				{
					ReceiptInfo.ReceiptTo = ClientAssetTransaction.ToActor.DisplayName;
				}
				else
				{
					ReceiptInfo.ReceiptTo = ClientAssetTransaction.ToName;
				}

				// Kind holds the enum's description text, not its numeric value.
				ReceiptInfo.Kind = ClientAssetTransaction.Type.GetEnumDescription();
				ReceiptInfo.Number = ClientAssetTransaction.ReceiptNumber;
			}

		}

		public bool IsTakingPossession { get { return ClientAssetTransaction.Type == ClientAssetTransactionType.TakingPossession; } }

		public override bool CanProduceReceiptNow
		{
			get
			{
				return !ClientAssetTransaction.IsNew;
			}
		}

		public bool CanProduceReceiptOnSave
		{
			get
			{
				return ClientAssetTransaction.IsNew;
			}
		}

		internal ReceiptInfo ReceiptInfo
		{
			get { return m_ReceiptInfo; }
		}

		internal ClientAssetTransaction ClientAssetTransaction
		{
			get { return m_ClientAssetTransaction; }
		}
	}
}
