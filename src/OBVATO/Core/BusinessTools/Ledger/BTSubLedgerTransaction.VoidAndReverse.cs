/*
 * Builds the warning text shown before a sub-ledger transaction is voided or reversed, and carries
 * out the void itself. The two confirmation builders start from a base prompt and put each
 * matching warning in front of it, so the warning added last is shown first. VoidTransaction and
 * ReverseTransaction treat a trust withdrawal as a group: they gather its linked withdrawals and
 * the child transactions of each, then, inside one storage transaction, delete the children before
 * voiding or reversing each withdrawal. Every other transaction goes straight to DoVoidTransaction
 * or DoReverseTransaction. DoVoidTransaction first fills one list of objects to delete and one to
 * save, changing objects and renaming files as it goes, and only then writes them, deletions
 * first.
 */
namespace OBVATO.Core.BusinessTools.Ledger
{
	using System;
	using System.Linq;
	using System.Collections.Generic;

	using OBVATO.Utilities;
	using OBVATO.Utilities.Extensions;
	using OBVATO.Core.Filter;
	using OBVATO.Core.DataObjects;
	using static OBVATO.Core.Storage.DbStorage;
	using OBVATO.Core.BusinessTools;

	public static partial class BTSubLedgerTransaction
	{
		/// <summary>
		/// Each check that matches adds its message and a newline in front of s. The
		/// supplier-activities check is different: it replaces s with a fresh two-line text, so any
		/// warnings added before it are dropped.
		/// </summary>
		public static string GetVoidConfirmation(SubLedgerTransaction transaction)
		{
			string s = CoreStrings.TxtVoidTransactionConfirm;
			if (BTPublishing.GetInvoicePublishedFile(transaction.Context, transaction) != null)
			{
				s = string.Format("{0}{1}{2}", CoreStrings.TxtVoidJZConfirm, Environment.NewLine, s);
			}
			// The payment warning covers only types outside this list. Example: TotalTransAmount
			// 500 with Solde 300 (or null) adds ErrorInvoiceWithPayment; with Solde 500 it does
			// not.
			if (
				transaction != null && transaction.TransType != SubLedgerTransactionType.SupplierPayment
					&& transaction.TransType != SubLedgerTransactionType.SupplierPurchase
					&& transaction.TransType != SubLedgerTransactionType.Credit
					&& transaction.TransType != SubLedgerTransactionType.Radiation
					&& transaction.TransType != SubLedgerTransactionType.Refund
					&& transaction.TransType != SubLedgerTransactionType.TrustWithdraw
					&& transaction.TransType != SubLedgerTransactionType.ExpenseAccountPayment
					&& transaction.TransType != SubLedgerTransactionType.ExpenseAccount
			)
			{
				decimal? solde = transaction.Solde;
				decimal nsolde = transaction.TotalTransAmount;
				// The & with HasValue makes a null Solde count as a mismatch, even though
				// GetValueOrDefault would give 0.
				if (!(solde.GetValueOrDefault() == nsolde & solde.HasValue))
				{
					s = string.Format("{0}{1}{2}", CoreStrings.ErrorInvoiceWithPayment, Environment.NewLine, s);
				}
			}
			var tdate = OBVATO.Core.BusinessTools.Ledger.BTGL.GetAllowedTransactionDate(transaction.Context, false);
			var idate = OBVATO.Core.BusinessTools.Ledger.BTGL.GetAllowedTransactionDate(transaction.Context, true);
			// Warns when the date lies outside the range from GetAllowedTransactionDate(false) but
			// inside the range from GetAllowedTransactionDate(true), with both Include flags set
			// to true.
			if (!tdate.Include(transaction.TransDate, true, true) && idate.Include(transaction.TransDate, true, true))
			{
				s = string.Format("{0}{1}{2}", CoreStrings.WarningTransClosedPeriod, Environment.NewLine, s);
			}
			if (transaction is TrustTransaction && transaction.TransType == SubLedgerTransactionType.TrustWithdraw)
			{
				var withdrawals = GetLinkedTrustTransactions(transaction as TrustTransaction);
				// The extra withdrawal warning appears only when more than one linked withdrawal
				// would be affected.
				if (withdrawals != null && withdrawals.Count() > 1) s = string.Format("{0}{1}{2}", CoreStrings.TxtVoidWithdrawal, Environment.NewLine, s);
				if (withdrawals != null)
				{
					var invoiceTrustWithdrawalCollection = new InvoiceTrustWithdrawalCollection(transaction.Context);
					// Loads every invoice link whose WithdrawalId is one of the linked withdrawal
					// ids; each link adds a line naming its invoice number.
					invoiceTrustWithdrawalCollection.Load(new Criterion(LedgerEntity.InvoiceTrustWithdrawal, InvoiceTrustWithdrawalAttributes.WithdrawalId, withdrawals.Select(x => x.Id).ToArray(), Criterion.Operators.In), 0, 0);
					foreach (InvoiceTrustWithdrawal itw in invoiceTrustWithdrawalCollection)
					{
						s = string.Format("{0}{1}{2}", string.Format(CoreStrings.TxtVoidInvoiceTrustWithdrawal, itw.InvoiceRef.Number), Environment.NewLine, s);
					}
				}
			}
			if (transaction.TransType == SubLedgerTransactionType.SupplierPurchase || transaction.TransType == SubLedgerTransactionType.SupplierRefund)
			{
				ActivityCollection dbObjects = new ActivityCollection(transaction.Context);
				// Counts the activities whose SrcTransId is this transaction; any count above zero
				// replaces the whole message.
				if (dbObjects.QueryCount(new Criterion(EventEntity.Activity, ActivityAttributes.SrcTransId, transaction.Id, Criterion.Operators.Equal)) > 0)
				{
					s = CoreStrings.TxtVoidTransactionWithActivitiesConfirm;
					s += Environment.NewLine;
					s += CoreStrings.TxtVoidTransactionConfirm;
				}
			}
			// Warns when the transaction's GL entry is locked by a tax report.
			if (transaction.GLTransactionRef != null && BTGL.TransactionIsLockedByTaxReport(transaction.GLTransactionRef))
			{
				s = string.Format("{0}{1}{2}", CoreStrings.TxtVoidLockedTaxTrans, Environment.NewLine, s);
			}
			if (transaction.TransType == SubLedgerTransactionType.SupplierPayment && transaction.TransMode == SubLedgerTransactionMode.DirectDeposit)
			{
				s = string.Format("{0}{1}{2}", CoreStrings.TxtVoidSupplierDirectDeposit, Environment.NewLine, s);
			}
			if (transaction.TransType == SubLedgerTransactionType.Invoice)
			{
				var invoice = transaction as ClientTransaction;
				// Only the first trust link that has a WithdrawalId is reported, with its amount
				// and the withdrawal date; a null date prints as DateTime.MinValue.
				if (invoice.InvoiceTrustWithdrawals.Any(x => x.WithdrawalId != null))
				{
					var used = invoice.InvoiceTrustWithdrawals.First(x => x.WithdrawalId != null);
					s = string.Format("{0}{1}{2}", string.Format(CoreStrings.TxtVoidInvoiceTrustUsed, used.Amount.AmountToString(true), used.WithdrawalRef.TransDate.GetValueOrDefault().ToShortDateString()), Environment.NewLine, s);
				}
			}
			return s;
		}
		/// <summary>
		/// Voids a transaction and returns the storage status. For a trust withdrawal, the whole
		/// linked group is voided together.
		/// </summary>
		public static OBVATO.Core.DataObjects.Status VoidTransaction(SubLedgerTransaction transaction)
		{
			if (transaction is TrustTransaction && transaction.TransType == SubLedgerTransactionType.TrustWithdraw)
			{
				IEnumerable<TrustTransaction> withdrawals = GetLinkedTrustTransactions(transaction as TrustTransaction);
				List<SubLedgerTransaction> payments = new List<SubLedgerTransaction>();
				// Child transactions of every linked withdrawal are gathered before the storage
				// transaction opens.
				foreach (var withdrawal in withdrawals)
				{
					SubLedgerTransactionCollection children = GetChildTransactions(withdrawal);
					if (children.Any()) payments.AddRange(children);
				}

				// Children are deleted before any withdrawal is voided. The first status other
				// than Success is returned at once and stops the loop.
				var status = transaction.Context.Storage.Transaction(() =>
				{
					foreach (var payment in payments)
					{
						var vstatus = payment.Delete();
						if (vstatus != DataObjects.Status.Success) return vstatus;
					}

					foreach (TrustTransaction withdrawal in withdrawals)
					{
						var vstatus = DoVoidTransaction(withdrawal);
						if (vstatus != DataObjects.Status.Success) return vstatus;
					}
					return DataObjects.Status.Success;
				});
				// Refreshed after the storage call so the caller's object matches what was stored.
				transaction.Refresh();
				return status;
			}
			return DoVoidTransaction(transaction);
		}
		/// <summary>
		/// Collects the objects to delete and the objects to save, voids the transaction, renames
		/// its invoice documents, then writes deletions before saves.
		/// </summary>
		private static OBVATO.Core.DataObjects.Status DoVoidTransaction(SubLedgerTransaction transaction)
		{
			string publishingLockingId;
			// An immutable transaction returns InsufficiantPrivilege before anything is changed or
			// queued.
			if (TransactionIsImmutable(transaction, out publishingLockingId))
			{
				return OBVATO.Core.DataObjects.Status.InsufficiantPrivilege;
			}
			List<BusinessObject> toSave = new List<BusinessObject>();
			List<BusinessObject> toDelete = new List<BusinessObject>();

			// Walks a ToList snapshot, and each activity is detached from the invoice and its
			// pricing mode is cleared.
			foreach (Activity activity in transaction.InvoicedActivities.ToList())
			{
				activity.Invoice = null;
				activity.PricingModeSystemId = default(int?);
				// Activities whose definition SystemId is one of these five values are deleted
				// instead of kept.
				if (activity.Definition.SystemId == 15
					|| activity.Definition.SystemId == 14
					|| activity.Definition.SystemId == 13
					|| activity.Definition.SystemId == 12
					|| activity.Definition.SystemId == 26)
				{
					toDelete.Add(activity);
				}
				else if (activity.SrcTransId == transaction.Id)
				{
					// An activity created from this transaction (its SrcTransId) is deleted as
					// well.
					toDelete.Add(activity);
				}
				else
				{
					if (activity.Definition.IsOutlay)
					{
						// An outlay activity that is kept gets back the amount it had before it
						// was invoiced.
						activity.Amount = activity.AmountBeforeInvoice;
					}
					toSave.Add(activity);
				}
			}
			if (transaction.TransType == SubLedgerTransactionType.ProvisionalInvoice
				|| transaction.TransType == SubLedgerTransactionType.SupplierPurchase
				|| transaction.TransType == SubLedgerTransactionType.SupplierRefund)
			{
				ActivityCollection dbObjects = new ActivityCollection(transaction.Context);
				dbObjects.Load(new Criterion(EventEntity.Activity, ActivityAttributes.SrcTransId, transaction.Id, Criterion.Operators.Equal), 0, 0);
				// Adds the activities sourced from this transaction that are not already queued;
				// matching on both ClassId and Id keeps the same record from being deleted twice.
				foreach (Activity activity in dbObjects.Where(x => !toDelete.Any(y => x.ClassId == y.ClassId && x.Id == y.Id)))
				{
					toDelete.Add(activity);
				}
			}
			if (transaction.TransType == SubLedgerTransactionType.Invoice)
			{
				// A voided invoice drops its trust withdrawal links.
				toDelete.AddRange(transaction.CastTo<ClientTransaction>().InvoiceTrustWithdrawals);
			}
			else if (transaction.TransType == SubLedgerTransactionType.TrustWithdraw)
			{
				// Voiding a withdrawal frees its related invoice links: WithdrawalId is cleared,
				// IsActive is set to true, and the link is saved.
				var relatedInvoices = BTInvoiceTrustWithdrawal.GetRelatedInvoice(transaction);
				foreach (var invoice in relatedInvoices)
				{
					invoice.WithdrawalId = default(int?);
					invoice.IsActive = true;
					toSave.Add(invoice);
				}
			}
			if (transaction is ClientTransaction)
			{
				// Payors of a client transaction are deleted.
				toDelete.AddRange(transaction.CastTo<ClientTransaction>().Payors);
			}
			AppliedDetailCollection appliedDetails = new AppliedDetailCollection(transaction.Context);
			var linkCriteria = new Criteria();
			// AppliedToId equal to the id OR SourceId equal to the id, so applied details that
			// point either way are removed.
			linkCriteria.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, transaction.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
			linkCriteria.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceId, transaction.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);
			appliedDetails.Load(linkCriteria, 0, 0);
			foreach (var appliedDetail in appliedDetails)
			{
				toDelete.Add(appliedDetail);
			}

			// The number is kept from before Void so it can be swapped for transaction.Number in
			// document names further down. If Number does not change, Replace leaves the names as
			// they were.
			string StrNo = transaction.Number;
			// A direct-deposit supplier payment or expense payment gets a new reversing GL entry
			// instead of having its own GL entry voided.
			if ((transaction.TransType == SubLedgerTransactionType.SupplierPayment
				|| transaction.TransType == SubLedgerTransactionType.ExpenseAccountPayment)
				&& transaction.TransMode == SubLedgerTransactionMode.DirectDeposit)
			{
				GLTransaction transactionrev = new GLTransaction(transaction.Context);
				int num = 1;
				string sNumber = "";
				var sGL = transaction.GLTransactionRef;
				// When there is a source transaction, its GL entry supplies the base number.
				if (transaction.SrcTrans != null) sGL = transaction.SrcTrans.GLTransactionRef;
				if (sGL != null)
				{
					// The number is the GL number plus "-R" plus a counter, raised until it is
					// unused. Example: base 1045 with 1045-R1 already taken gives 1045-R2. Without
					// a GL entry, no number is set.
					sNumber = sGL.Number + "-R" + num.ToString();
					while (BTGL.TransactionNumberExists(transaction.Context, sNumber))
					{
						sNumber = sGL.Number + "-R" + (++num);
					}
					transactionrev.Number = sNumber;
					transactionrev.UseCurrentNumber = true;
				}
				transactionrev.TransDate = transaction.TransDate;
				transactionrev.TransType = GLTransactionType.AP_PPA;
				transactionrev.RefObjectClassId = transaction.ClassId;
				transactionrev.RefObjectId = transaction.Id;
				transactionrev.Description = string.Format(CoreStrings.TxtReverseOn, DateTime.Today.ToShortDateString(), transaction.Number);
				// Debits the main account and credits the Operating system account by
				// TotalPayAmount, which undoes the payment posting.
				transactionrev.ApplyAmount(transaction.MainAccountRef, transaction.TotalPayAmount, GLBalanceKind.Debit);
				transactionrev.ApplyAmount(SystemAccounts.Operating, null, transaction.TotalPayAmount, GLBalanceKind.Credit);
				toSave.Add(transactionrev);
				transaction.Void(true);
				// Inserted at the front so the transaction is saved before the reversing entry and
				// every other queued object.
				toSave.Insert(0, transaction);
			}
			else
			{
				// The existing GL entry is queued before Void(false). If the GL reference is a new
				// GLTransaction after voiding, it is queued as well.
				if (transaction.GLTransactionRef != null) toSave.Add(transaction.GLTransactionRef);
				transaction.Void(false);
				toSave.Insert(0, transaction);
				if (transaction.GLTransactionRef is GLTransaction && (transaction.GLTransactionRef as GLTransaction).IsNew)
				{
					toSave.Add(transaction.GLTransactionRef);
				}
			}
			// Only these invoice-like types have their stored or on-disk documents renamed to the
			// new number.
			if (
				transaction.TransType == SubLedgerTransactionType.Invoice
				|| transaction.TransType == SubLedgerTransactionType.ProvisionalInvoice
				|| transaction.TransType == SubLedgerTransactionType.Credit
				|| transaction.TransType == SubLedgerTransactionType.Radiation)
			{
				if (transaction.Invoice != null)
				{
					if (transaction.Invoice.JaltetroDocId != null)
					{
						// Each document found has its Name changed from the old number to the new
						// one. The main document also becomes the invoice FilePath, and copies are
						// renamed the same way.
						var doc = Singleton<JaltetroDocCreator>.Instance.Create(transaction.Invoice.JaltetroDocId.Value, transaction.Context) as JaltetroDoc;
						if (doc != null)
						{
							doc.Name = doc.Name.Replace(StrNo, transaction.Number);
							toSave.Add(doc);
							transaction.Invoice.FilePath = doc.Name;
						}
						if (transaction.Invoice.JaltetroDocCopyIds != null && transaction.Invoice.JaltetroDocCopyIds.Length > 0)
						{
							foreach (var v in transaction.Invoice.JaltetroDocCopyIds)
							{
								doc = Singleton<JaltetroDocCreator>.Instance.Create(v, transaction.Context) as JaltetroDoc;
								if (doc != null)
								{
									doc.Name = doc.Name.Replace(StrNo, transaction.Number);
									toSave.Add(doc);
								}
							}
						}
					}
					else if (!string.IsNullOrEmpty(transaction.Invoice.FilePath))
					{
                        // The disk file is moved, and FilePath updated, only if the file exists.
                        // The move runs right away, before the storage transaction below.
                        string newFilePath = transaction.Invoice.FilePath.Replace(StrNo, transaction.Number);
						if (System.IO.File.Exists(transaction.Invoice.FilePath))
						{
							System.IO.File.Move(transaction.Invoice.FilePath, newFilePath);
							transaction.Invoice.FilePath = newFilePath;
						}
					}

					// LEDES output follows the same rename rules, using LEDESJaltetroDocId or
					// LEDESFilePath.
					if (transaction.Invoice.LEDESJaltetroDocId != null)
					{
						var doc = Singleton<JaltetroDocCreator>.Instance.Create(transaction.Invoice.LEDESJaltetroDocId.Value, transaction.Context) as JaltetroDoc;
						if (doc != null)
						{
							doc.Name = doc.Name.Replace(StrNo, transaction.Number);
							toSave.Add(doc);
							transaction.Invoice.LEDESFilePath = doc.Name;
						}
					}
					else if (!string.IsNullOrEmpty(transaction.Invoice.LEDESFilePath))
					{
                        string newFilePath = transaction.Invoice.LEDESFilePath.Replace(StrNo, transaction.Number);
						if (System.IO.File.Exists(transaction.Invoice.LEDESFilePath))
						{
							System.IO.File.Move(transaction.Invoice.LEDESFilePath, newFilePath);
							transaction.Invoice.LEDESFilePath = newFilePath;
						}
					}
				}
			}

			// All deletions run before any save. The first status other than Success is returned
			// and no further objects are written.
			var status = transaction.Context.Storage.Transaction(() =>
			{
				foreach (BusinessObject bo in toDelete)
				{
					var vstatus = bo.Delete();
					if (vstatus != DataObjects.Status.Success) return vstatus;
				}
				foreach (BusinessObject bo in toSave)
				{
					// Activities are detached again just before Save, so each saved activity goes
					// out unlinked.
					if (bo is Activity)
					{
						(bo as Activity).Invoice = null;
						(bo as Activity).PricingModeSystemId = null;
					}
					var vstatus = bo.Save();
					if (vstatus != DataObjects.Status.Success) return vstatus;
				}
				return DataObjects.Status.Success;
			});
			transaction.Refresh();
			return status;
		}
		/// <summary>
		/// Runs the same checks as GetVoidConfirmation, with these differences: the base prompt is
		/// the reverse text, the payment warning applies to every type, and there is no tax-lock
		/// warning.
		/// </summary>
		public static string GetReverseConfirmation(SubLedgerTransaction transaction)
		{
			string s = CoreStrings.TxtReverseTransactionConfirm;
			if (BTPublishing.GetInvoicePublishedFile(transaction.Context, transaction) != null)
			{
				s = string.Format("{0}{1}{2}", CoreStrings.TxtVoidJZConfirm, Environment.NewLine, s);
			}
			if (transaction != null)
			{
				decimal? solde = transaction.Solde;
				decimal nsolde = transaction.TotalTransAmount;
				if (!(solde.GetValueOrDefault() == nsolde & solde.HasValue))
				{
					s = string.Format("{0}{1}{2}", CoreStrings.ErrorInvoiceWithPayment, Environment.NewLine, s);
				}
			}
			var tdate = OBVATO.Core.BusinessTools.Ledger.BTGL.GetAllowedTransactionDate(transaction.Context, false);
			var idate = OBVATO.Core.BusinessTools.Ledger.BTGL.GetAllowedTransactionDate(transaction.Context, true);
			if (!tdate.Include(transaction.TransDate, true, true) && idate.Include(transaction.TransDate, true, true))
			{
				s = string.Format("{0}{1}{2}", CoreStrings.WarningTransClosedPeriod, Environment.NewLine, s);
			}
			if (transaction is TrustTransaction && transaction.TransType == SubLedgerTransactionType.TrustWithdraw)
			{
				var withdrawals = GetLinkedTrustTransactions(transaction as TrustTransaction);
				if (withdrawals != null && withdrawals.Count() > 1) s = string.Format("{0}{1}{2}", CoreStrings.TxtVoidWithdrawal, Environment.NewLine, s);
				if (withdrawals != null)
				{
					var invoiceTrustWithdrawalCollection = new InvoiceTrustWithdrawalCollection(transaction.Context);
					invoiceTrustWithdrawalCollection.Load(new Criterion(LedgerEntity.InvoiceTrustWithdrawal, InvoiceTrustWithdrawalAttributes.WithdrawalId, withdrawals.Select(x => x.Id).ToArray(), Criterion.Operators.In), 0, 0);
					foreach (InvoiceTrustWithdrawal itw in invoiceTrustWithdrawalCollection)
					{
						s = string.Format("{0}{1}{2}", string.Format(CoreStrings.TxtVoidInvoiceTrustWithdrawal, itw.InvoiceRef.Number), Environment.NewLine, s);
					}
				}
			}
			if (transaction.TransType == SubLedgerTransactionType.SupplierPurchase || transaction.TransType == SubLedgerTransactionType.SupplierRefund)
			{
				ActivityCollection dbObjects = new ActivityCollection(transaction.Context);
				if (dbObjects.QueryCount(new Criterion(EventEntity.Activity, ActivityAttributes.SrcTransId, transaction.Id, Criterion.Operators.Equal)) > 0)
				{
					s = CoreStrings.TxtVoidTransactionWithActivitiesConfirm;
					s += Environment.NewLine;
					s += CoreStrings.TxtReverseTransactionConfirm;
				}
			}
			if (transaction.TransType == SubLedgerTransactionType.SupplierPayment && transaction.TransMode == SubLedgerTransactionMode.DirectDeposit)
			{
				s = string.Format("{0}{1}{2}", CoreStrings.TxtVoidSupplierDirectDeposit, Environment.NewLine, s);
			}
			if (transaction.TransType == SubLedgerTransactionType.Invoice)
			{
				var invoice = transaction as ClientTransaction;
				if (invoice.InvoiceTrustWithdrawals.Any(x => x.WithdrawalId != null))
				{
					var used = invoice.InvoiceTrustWithdrawals.First(x => x.WithdrawalId != null);
					s = string.Format("{0}{1}{2}", string.Format(CoreStrings.TxtVoidInvoiceTrustUsed, used.Amount.AmountToString(true), used.WithdrawalRef.TransDate.GetValueOrDefault().ToShortDateString()), Environment.NewLine, s);
				}
			}
			return s;
		}
		/// <summary>
		/// Works like VoidTransaction but calls DoReverseTransaction: a trust withdrawal deletes
		/// the children of its linked withdrawals, then reverses each withdrawal inside one storage
		/// transaction.
		/// </summary>
		public static OBVATO.Core.DataObjects.Status ReverseTransaction(SubLedgerTransaction transaction)
		{
			if (transaction is TrustTransaction && transaction.TransType == SubLedgerTransactionType.TrustWithdraw)
			{
				IEnumerable<TrustTransaction> withdrawals = GetLinkedTrustTransactions(transaction as TrustTransaction);
				List<SubLedgerTransaction> payments = new List<SubLedgerTransaction>();
				foreach (var withdrawal in withdrawals)
				{
					SubLedgerTransactionCollection children = GetChildTransactions(withdrawal);
					if (children.Any()) payments.AddRange(children);
				}

				// Deletions come before reversals, and the first status other than Success is
				// returned at once.
				var status = transaction.Context.Storage.Transaction(() =>
				{
					foreach (var payment in payments)
					{
						var vstatus = payment.Delete();
						if (vstatus != DataObjects.Status.Success) return vstatus;
					}

					foreach (TrustTransaction withdrawal in withdrawals)
					{
						var vstatus = DoReverseTransaction(withdrawal);
						if (vstatus != DataObjects.Status.Success) return vstatus;
					}
					return DataObjects.Status.Success;
				});
				transaction.Refresh();
				return status;
			}
			return DoReverseTransaction(transaction);
		}
	}
}
