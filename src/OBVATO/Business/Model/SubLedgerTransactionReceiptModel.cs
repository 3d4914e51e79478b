/*
 * Receipt model for a sub-ledger transaction. A receipt without a number is filled from the
 * transaction when the model is built. SyncWithTransaction copies the date, description, current
 * user as issuer, absolute transaction amount and transaction mode; for trust in/out transactions
 * it also adds the linked trust transactions' payments. The transaction type decides whether the
 * receipt counts as a refund, and whether the transaction is new decides if the receipt can be
 * produced now or only on save.
 */
using System;
using System.Linq;

using OBVATO.Utilities;

using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;

namespace OBVATO.Business.Model
{
	public class SubLedgerTransactionReceiptModel : ReceiptModel
	{
		private ReceiptInfo m_ReceiptInfo;
		private SubLedgerTransaction m_SubLedgerTransaction;
		private Context m_Context;

		public SubLedgerTransactionReceiptModel(SubLedgerTransaction trans, MetaData metadata, Context context)
			: base(metadata, context)
		{
			m_SubLedgerTransaction = trans;
			m_ReceiptInfo = metadata.MetaDataObject as ReceiptInfo;
			// Receipts that already have a number keep their stored values; only unnumbered ones
			// are refreshed from the transaction.
			if (string.IsNullOrEmpty(m_ReceiptInfo.Number))
			{
				SyncWithTransaction();
			}

			// SyncWithTransaction above reads the base Context rather than this field, so setting
			// it afterwards has no effect on that call.
			m_Context = context;
		}

		public override void SyncWithTransaction()
		{
			if (SubLedgerTransaction != null)
			{
				// A missing transaction date falls back to today.
				ReceiptInfo.Date = SubLedgerTransaction.TransDate.GetValueOrDefault(DateTime.Today);
				ReceiptInfo.Comments = SubLedgerTransaction.Description;
				ReceiptInfo.EmittedBy = Context.GetCurrentUser() != null ? Context.GetCurrentUser().DisplayName : "";
				// The transaction and pay totals are summed before the absolute value is taken,
				// e.g. 100 and -300 give 200.
				ReceiptInfo.Amount = Math.Abs(SubLedgerTransaction.TotalTransAmount + SubLedgerTransaction.TotalPayAmount);
				ReceiptInfo.TransactionMode = (int)SubLedgerTransaction.TransMode;
                // Quand c’est un retrait de fond, on additionne les montants entrants aux montants retirés.
                if (SubLedgerTransaction.TransType == SubLedgerTransactionType.TrustAccountingInOut)
                {
                    // Loads the sub-ledger transactions whose trust record points to this
                    // transaction; only the TrustTransaction items are used below.
                    var trustTransactionCollection = new SubLedgerTransactionCollection(SubLedgerTransaction.Context);
                    trustTransactionCollection.Load(
                                new Criterion(
                                    LedgerEntity.TrustTransaction,
                                    TrustTransactionAttributes.SubLedgerTransactionId,
                                    SubLedgerTransaction.Id), 0, 0);
                    foreach (TrustTransaction trustTrans in trustTransactionCollection.OfType<TrustTransaction>())
                    {
                        // Each trust payment adds its absolute value, e.g. a base of 200 with
                        // trust payments of -50 and 30 gives 280.
                        ReceiptInfo.Amount += Math.Abs(trustTrans.TotalPayAmount);
                    }
                }
				
			}
		}

		public override bool IsRefundReceipt
		{
			// Attention, ne pas changer le code suivant car c'est une combinaison logique existante
			get
			{
				// Immediate deposits, trust in/out and outstanding funds in/out count as refund
				// receipts; every other type does not.
				return (m_SubLedgerTransaction.TransType == SubLedgerTransactionType.ImmediateDeposit ||
					m_SubLedgerTransaction.TransType == SubLedgerTransactionType.TrustAccountingInOut) ||
					m_SubLedgerTransaction.TransType == SubLedgerTransactionType.OutstandingFundsInOut;
			}
		}

		public override bool CanProduceReceiptNow
		{
			get
			{
				return !SubLedgerTransaction.IsNew;
			}
		}

		public bool CanProduceReceiptOnSave
		{
			get
			{
				return SubLedgerTransaction.IsNew;
			}
		}

		internal ReceiptInfo ReceiptInfo
		{
			get { return m_ReceiptInfo; }
		}

		internal SubLedgerTransaction SubLedgerTransaction
		{
			get { return m_SubLedgerTransaction; }
		}
	}
}
